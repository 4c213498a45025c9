/*
 * A lazily created shared holder for the chosen game mode and player count, which defaults to
 * three.
 */
namespace CatanIsland
{
    //进入卡坦岛前的游戏设置
    public class GameSettingControl
    {
        private static GameSettingControl instance;

        public static GameSettingControl Instance()
        {
            if (instance == null)
            {
                instance = new GameSettingControl();
            }
            return instance;
        }

        public GameMode mode;
        public int playerNum = 3;
    }
}
