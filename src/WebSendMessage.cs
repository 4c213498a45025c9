using System;

// 发往 Web 服务器的请求
public class WebSendMessage
{
    private static WebSendMessage instance;
    public static WebSendMessage Instance()
    {
        if (instance == null)
        {
            instance = new WebSendMessage();
        }
        return instance;
    }

    public void StopCheckUserSuspended()
    {
        throw new NotImplementedException();
    }

    public void SendChangeActiveService(bool active)
    {
        throw new NotImplementedException();
    }

    public void SendUpdateLocationService(float latitude, float longitude, float altitude)
    {
        throw new NotImplementedException();
    }

    // 大厅与房间
    public void SendGetRoomListService(int page)
    {
        throw new NotImplementedException();
    }

    public void SendGetRaceRoomListService(int page)
    {
        throw new NotImplementedException();
    }

    public void SendFastJoinRoomService()
    {
        throw new NotImplementedException();
    }

    public void SendJoinRoomService(int roomid, string pwd)
    {
        throw new NotImplementedException();
    }

    public void SendReadyService(int roomid)
    {
        throw new NotImplementedException();
    }

    public void SendGetGameConfigService()
    {
        throw new NotImplementedException();
    }

    public void SendBuyGoodsService(int goodsId, int num)
    {
        throw new NotImplementedException();
    }

    // 邀请
    public void SendQueryRecentOnlineUsers()
    {
        throw new NotImplementedException();
    }

    public void SendGangsdkGetFriendListRequest()
    {
        throw new NotImplementedException();
    }

    public void SendInviteUsers(string targetUserids, string nickname, string gameName, int roomid, string password, string title, int userType)
    {
        throw new NotImplementedException();
    }

    // 成就
    public void SendGetAllUserAchievementService()
    {
        throw new NotImplementedException();
    }

    public void SendActiveAchievementService(int achievementid)
    {
        throw new NotImplementedException();
    }

    // 比赛
    public void SendGetRaceListService()
    {
        throw new NotImplementedException();
    }

    public void SendSignUpRaceService(int raceid, int currencyType)
    {
        throw new NotImplementedException();
    }

    public void SendStartRaceService(int raceid)
    {
        throw new NotImplementedException();
    }

    public void SendGetRaceGroupService(int raceid)
    {
        throw new NotImplementedException();
    }

    public void SendGetRaceRewardService(int raceid, int rewardid)
    {
        throw new NotImplementedException();
    }

    // 金币
    public void SendAdGetCount()
    {
        throw new NotImplementedException();
    }

    public void SendAdCanGetGold()
    {
        throw new NotImplementedException();
    }

    public void SendGetFreeGold()
    {
        throw new NotImplementedException();
    }
}
