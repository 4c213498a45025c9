using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

// 发往 Web 服务器的请求：每个回复更新用户数据，再交给等待它的界面（路径见 README）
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

    const int RoomsPerPage = 18; // 大厅房间列表每页的房间数（HallDlg 按 18 个一页计算页码）

    // 每个请求都带用户 id
    private WWWForm NewForm()
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", NetManager.Instance().userData.userid);
        return form;
    }

    // 按游戏区分的请求再带上游戏 id
    private WWWForm NewGameForm()
    {
        WWWForm form = NewForm();
        form.AddField("gameid", NetManager.Instance().userData.gameid);
        return form;
    }

    // 回复 success 为 true 时把 data 交给 onSuccess；否则交给 onFailure，没有 onFailure 就提示 error_message
    private void Post(string path, WWWForm form, Action<JsonData> onSuccess, Action<JsonData> onFailure = null)
    {
        WebManager.Instance().Send(form, path,
            onSuccess == null ? (Action<JsonData>)null : reply => onSuccess(reply.ContainsKey("data") ? reply["data"] : null),
            onFailure);
    }

    private static T To<T>(JsonData data)
    {
        return JsonMapper.ToObject<T>(data.ToJson());
    }

    // 等待回复的界面；不在显示中时为空（数据照样更新）
    private static T Shown<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find(path);
        return go != null ? go.GetComponent<T>() : null;
    }

    // 进入大厅时，上一个场景还没回复的请求（如登录时的账号状态检查）不再等待
    public void StopCheckUserSuspended()
    {
        WebManager.Instance().StopRequests();
    }

    // 活跃标记（切到后台、退出应用时关闭）
    public void SendChangeActiveService(bool active)
    {
        WWWForm form = NewForm();
        form.AddField("active", active ? 1 : 0);
        Post("user/changeActive", form, null);
    }

    public void SendUpdateLocationService(float latitude, float longitude, float altitude)
    {
        throw new NotImplementedException();
    }

    // 大厅与房间
    public void SendGetRoomListService(int page)
    {
        WWWForm form = NewGameForm();
        form.AddField("page", page);
        Post("room/getRoomList", form, data => ShowRooms(data, page));
    }

    // 比赛房间一次全部返回（page 为 0）
    public void SendGetRaceRoomListService(int page)
    {
        WWWForm form = NewGameForm();
        form.AddField("page", page);
        Post("race/getRaceRoomList", form, data => ShowRooms(data, page));
    }

    // 第 page 页的房间替换列表中这一页及以后的房间，再请求同一页时不会重复
    private void ShowRooms(JsonData data, int page)
    {
        List<RoomItemData> rooms = NetManager.Instance().userData.roomItemDataList;
        int from = Math.Max(0, (page - 1) * RoomsPerPage);
        if (rooms.Count > from)
        {
            rooms.RemoveRange(from, rooms.Count - from);
        }
        rooms.AddRange(To<List<RoomItemData>>(data["roomList"]));

        HallDlg hall = Shown<HallDlg>("Canvas/Hall");
        if (hall != null)
        {
            hall.RefreshRooms((int)data["totalPage"]);
        }
    }

    public void SendFastJoinRoomService()
    {
        Post("room/fastJoin", NewGameForm(), EnterRoom);
    }

    public void SendJoinRoomService(int roomid, string pwd)
    {
        WWWForm form = NewGameForm();
        form.AddField("roomid", roomid);
        form.AddField("password", pwd);
        Post("room/joinRoom", form, EnterRoom);
    }

    // 加入成功：记下房间和成员，连上房间服务器，进入房间页
    private void EnterRoom(JsonData data)
    {
        SetRoom(data);
        NetManager.Instance().ConnectRoom();
        HallDlg hall = Shown<HallDlg>("Canvas/Hall");
        if (hall != null)
        {
            hall.EnterRoom();
        }
    }

    // data: {"room":{roomid, title, password}, "members":[RoomMemberData...]}
    private void SetRoom(JsonData data)
    {
        UserData userData = NetManager.Instance().userData;
        userData.curRoomData = To<RoomData>(data["room"]);
        userData.roomMemberDataList = To<List<RoomMemberData>>(data["members"]);
    }

    public void SendReadyService(int roomid)
    {
        WWWForm form = NewForm();
        form.AddField("roomid", roomid);
        Post("room/ready", form, null);
    }

    // 游戏提示信息，每个游戏取一次
    public void SendGetGameConfigService()
    {
        Post("game/getGameConfig", NewGameForm(), data =>
        {
            GameData.GameTip tip = To<GameData.GameTip>(data);
            List<GameData.GameTip> tips = NetManager.Instance().userData.gameTipList;
            tips.RemoveAll(t => t.gameid == tip.gameid);
            tips.Add(tip);
        });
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
        Post("achievement/getAllUserAchievement", NewForm(), data =>
        {
            NetManager.Instance().userData.achievementItemDataList = To<List<AchievementItemData>>(data);
            RefreshAchievements();
        });
    }

    // 领取成就奖励
    public void SendActiveAchievementService(int achievementid)
    {
        WWWForm form = NewForm();
        form.AddField("achievementid", achievementid);
        Post("achievement/activeAchievement", form, data =>
        {
            AchievementItemData item = NetManager.Instance().userData.achievementItemDataList.Find(a => a.achievementid == achievementid);
            if (item != null)
            {
                item.isaward = true;
            }
            CommonFunc.ShowMessage("领取成功");
            RefreshAchievements();
        });
    }

    private void RefreshAchievements()
    {
        AchievementDlg dlg = Shown<AchievementDlg>("Canvas/Achievement");
        if (dlg != null)
        {
            dlg.Refresh();
        }
    }

    // 比赛
    public void SendGetRaceListService()
    {
        Post("race/getRaceList", NewForm(), data =>
        {
            NetManager.Instance().userData.competitionInfoList = To<List<CompetitionInfo>>(data);
            RefreshRaces();
        });
    }

    // currencyType: 2 钻石，1 金币，0 免费
    public void SendSignUpRaceService(int raceid, int currencyType)
    {
        WWWForm form = NewForm();
        form.AddField("raceid", raceid);
        form.AddField("currencytype", currencyType);
        Post("race/signUpRace", form, data =>
        {
            UpdateRace(data);
            CommonFunc.ShowMessage("报名成功");
        });
    }

    // 开始比赛：进入比赛房间，大厅以比赛模式重新打开后进入房间
    public void SendStartRaceService(int raceid)
    {
        WWWForm form = NewForm();
        form.AddField("raceid", raceid);
        Post("race/startRace", form, data =>
        {
            UserData userData = NetManager.Instance().userData;
            userData.competitionMode = true;
            userData.gameid = userData.competitionGameID;
            SetRoom(data);
            NetManager.Instance().ConnectRoom();
            SceneManager.LoadScene("Hall");
        });
    }

    // 分组积分，显示在赛程页
    public void SendGetRaceGroupService(int raceid)
    {
        WWWForm form = NewForm();
        form.AddField("raceid", raceid);
        Post("race/getRaceGroup", form, data =>
        {
            NetManager.Instance().userData.competitionScores.raceScoreList = To<List<CompetitionScores.RaceScore>>(data);
            CompetitionScheduleDlg dlg = Shown<CompetitionScheduleDlg>("Canvas/Competition/Schedule");
            if (dlg != null)
            {
                dlg.Refresh();
            }
        });
    }

    public void SendGetRaceRewardService(int raceid, int rewardid)
    {
        WWWForm form = NewForm();
        form.AddField("raceid", raceid);
        form.AddField("rewardid", rewardid);
        Post("race/getRaceReward", form, data =>
        {
            UpdateRace(data);
            CommonFunc.ShowMessage("领取成功");
        });
    }

    // 报名、领奖的回复带回这场比赛的最新信息（CompetitionInfo）
    private void UpdateRace(JsonData data)
    {
        CompetitionInfo info = To<CompetitionInfo>(data);
        List<CompetitionInfo> races = NetManager.Instance().userData.competitionInfoList;
        int i = races.FindIndex(c => c.raceInfo.raceid == info.raceInfo.raceid);
        if (i >= 0)
        {
            races[i] = info;
        }
        RefreshRaces();
    }

    private void RefreshRaces()
    {
        CompetitionDlg dlg = Shown<CompetitionDlg>("Canvas/Competition");
        if (dlg != null)
        {
            dlg.Refresh();
        }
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
