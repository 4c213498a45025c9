namespace CatanIsland
{
    //玩家操作类型（房间消息 301 的 actionType）
    public static class ActionTypeNo
    {
        public const int BUILD = 1;//建房子
        public const int ROAD = 2;//修路
        public const int LEVELUP = 3;//升级城市
        public const int BUY_RESOURCE = 4;//银行兑换
        public const int ROBE_BUILD = 6;//放置强盗
        public const int ROBE_MOVE_RESOURCE = 7;//掠夺玩家资源
        public const int BUY_CARD = 8;//购买卡片
        public const int PROPERTY_CARD = 9;//使用卡片
        /// <summary>
        /// When the AI returns FINISH, its per-turn action count is also reset.
        /// </summary>
        public const int FINISH = 10;//结束回合
        public const int DIO_DICE = 11;//掷骰子
    }

    //房间消息码
    public static class Contans
    {
        public const int ROOM_SYN_MESSAGE = 301;//客户端操作
        public const int ROOM_RECOVER_MESSAGE = 100;//恢复游戏
    }

    //操作状态
    public enum PlayerActionState
    {
        /// <summary>
        /// Idle is the enum's default value.
        /// </summary>
        Idle,
        RoadCard,//正在使用道路卡
        GameOver,
    }
}
