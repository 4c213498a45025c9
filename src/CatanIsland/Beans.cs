/*
 * Plain serializable records for the island board game's room messages, made of public fields with
 * no logic. MessageBean carries a message code and a body that is itself a JSON string, which must
 * be parsed a second time into one of the other records. Lists of nested records hold the
 * structured parts, such as tiles in MapBean and RecoverBean and players in RecoverBean and
 * GameOverBean.
 */
using System;
using System.Collections.Generic;

namespace CatanIsland
{
    //卡片：1 道路 2 侠客 3 丰收 4 垄断，5-9 分数卡
    [Serializable]
    public class CardBean
    {
        public int cardType;
        public bool canUse;
    }

    //地块
    [Serializable]
    public class PiceBean
    {
        public int hexagonIndex;
        public int hexagonResource;//0 沙漠 1 木材 2 砖块 3 绵羊 4 麦子 5 矿石
        public int diceResourceNum;
    }

    [Serializable]
    public class MapBean
    {
        public List<PiceBean> resourceAndIndex;
    }

    //玩家操作（客户端 301 / 服务器 203）
    [Serializable]
    public class PlayerActionBean
    {
        public int playerId;
        public int seatNum;
        public int actionType;
        public int position;
        public int cardIndex;
        /// <summary>
        /// No list in these records has an initializer, so a newly constructed record has every
        /// list null.
        /// </summary>
        public List<int> resource;
        public List<int> castoff;
        public List<int> dices;
        public int robPlayerId;
        public int robPlayerSeat;
        public bool hasPost;
        public bool isRobot;
    }

    //服务器回合提示（202）
    [Serializable]
    public class ServerPlayerActionBean
    {
        public int actionType;
        public int nextSeatNum;
        public int leftTime;
    }

    //房间消息
    [Serializable]
    public class MessageBean
    {
        public int code;
        public string body;
        public bool fromserver;
        /// <summary>
        /// timestamp is a long, so it can hold values beyond the int range of the other fields.
        /// </summary>
        public long timestamp;
    }

    //玩家恢复数据
    [Serializable]
    public class PlayerBean
    {
        public bool isvip;
        public bool isonline;
        public int playerId;
        public string nickname;
        public string iconurl;
        public int seatNum;
        public int score;
        public int roadLength;
        public int useKnight;
        public List<int> road;
        public List<int> resource;
        public List<CardBean> cards;
        public List<int> village;
        public List<int> cities;
        public List<int> reachPorts;
        public List<string> skinUrlList;
    }

    //游戏恢复数据（100）
    [Serializable]
    public class RecoverBean
    {
        public int playerId;
        public int seatNum;
        public int currentPlayerId;
        public int currentSeatNum;
        public int actionType;
        public int currentCardNo;
        public int leftTime;
        public int robberStay;
        public int roadCardNum;
        /// <summary>
        /// Tiles here use the same PiceBean shape as MapBean's list.
        /// </summary>
        public List<PiceBean> hexagonInfo;
        public List<PlayerBean> playerTableInfos;
        public int cardsNum;
        public int longestRoadSeatNum;
        public int mostRiderSeatNum;
    }

    //游戏结束（206/207）
    [Serializable]
    public class GameOverBean
    {
        public int winnerId;
        public int surrenderPlayerId;
        public int gamecosttime;
        public int gameround;
        public List<GameOverPlayerBean> playerlist;
    }

    [Serializable]
    public class GameOverPlayerBean
    {
        public int playerId;
        public int score;
        public int addExp;
        public int addGold;
        public int addStanding;
    }

    //认输被拒（400）
    [Serializable]
    public class SurrenderBean
    {
        public int playerId;
        public int leftTime;
    }
}
