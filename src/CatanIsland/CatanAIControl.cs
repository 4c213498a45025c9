using System;
using System.Collections.Generic;

namespace CatanIsland
{
    //电脑玩家的决策
    public class CatanAIControl
    {
        private static CatanAIControl instance;

        public static CatanAIControl Instance()
        {
            if (instance == null)
            {
                instance = new CatanAIControl();
            }
            return instance;
        }

        //本回合的下一步操作，最后为 FINISH
        public PlayerActionBean ComputeAction(GameControl gameControl, int seat)
        {
            throw new NotImplementedException();
        }

        //开局放置房屋的建筑点
        public int ComputeBuildPosition(GameControl gameControl, int seat)
        {
            throw new NotImplementedException();
        }

        //可放置的道路，没有时 -1
        public int ComputRoadPosition(GameControl gameControl, int seat)
        {
            throw new NotImplementedException();
        }

        //掷出 7 时要弃的资源
        public List<int> ComputeDropCards(GameControl gameControl, int seat)
        {
            throw new NotImplementedException();
        }

        //强盗放置的地块
        public int ComputePlaceTheRobe(GameControl gameControl, int seat)
        {
            throw new NotImplementedException();
        }

        //被掠夺的玩家座位，没有时 -1
        public int ComputeRobePlayer(GameControl gameControl, int robePosition, int seat)
        {
            throw new NotImplementedException();
        }

        //丰收卡选择的资源
        public int ComputFSResource(GameControl gameControl, int seat)
        {
            throw new NotImplementedException();
        }

        //垄断卡选择的资源
        public int ComputeLDResource(GameControl gameControl, int seat)
        {
            throw new NotImplementedException();
        }
    }
}
