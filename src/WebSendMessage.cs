/*
 * Builds one request per server action and posts it through WebManager. Each form carries the
 * current user id, plus the game id for per-game actions. On success the reply's data is written
 * into the shared UserData first, and the matching dialog is refreshed only if it is currently
 * shown. Joining a room runs SetRoom, the room server connection and the voice room in that order,
 * because the later steps read what SetRoom stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
        // The id is read at call time, so before login it is the -1 set by UserData.ResetData.
        WWWForm form = new WWWForm();
        form.AddField("userid", NetManager.Instance().userData.userid);
        return form;
    }

    // 按游戏区分的请求再带上游戏 id
    private WWWForm NewGameForm()
    {
        WWWForm form = NewForm();
        // gameid is also read at call time; starting a race switches it to the competition game,
        // so later game requests carry that id.
        form.AddField("gameid", NetManager.Instance().userData.gameid);
        return form;
    }

    // 回复 success 为 true 时把 data 交给 onSuccess；否则交给 onFailure，没有 onFailure 就提示 error_message
    private void Post(string path, WWWForm form, Action<JsonData> onSuccess, Action<JsonData> onFailure = null)
    {
        // Success handlers receive only the reply's data member, or null when it is absent;
        // failure handlers receive the whole reply. A null onSuccess stays null so WebManager
        // skips it, but with no onFailure a failed reply still shows its error_message.
        WebManager.Instance().Send(form, path,
            onSuccess == null ? (Action<JsonData>)null : reply => onSuccess(reply.ContainsKey("data") ? reply["data"] : null),
            onFailure);
    }

    private static T To<T>(JsonData data)
    {
        // Round-trips the subtree through JSON text so JsonMapper can map it onto T's public
        // fields by name.
        return JsonMapper.ToObject<T>(data.ToJson());
    }

    // 等待回复的界面；不在显示中时为空（数据照样更新）
    private static T Shown<T>(string path) where T : Component
    {
        // GameObject.Find skips inactive objects, so a hidden dialog counts as not shown.
        GameObject go = GameObject.Find(path);
        return go != null ? go.GetComponent<T>() : null;
    }

    // 当前场景 Canvas 下的对话框（隐藏的也找得到）；场景里没有时为空
    private static T InCanvas<T>(string name) where T : Component
    {
        GameObject canvas = GameObject.Find("Canvas");
        // The Canvas itself must be active to be found.
        Transform t = canvas != null ? canvas.transform.Find(name) : null;
        return t != null ? t.GetComponent<T>() : null;
    }

    private static string ErrorMessage(JsonData reply)
    {
        // Same fallback rule as WebManager.Request, for failure handlers that show the message
        // themselves.
        JsonData message = reply.ContainsKey("error_message") ? reply["error_message"] : null;
        return message != null && message.IsString ? (string)message : "请求失败";
    }

    // 金币、局卡的最新数量（回复里有哪个就更新哪个）
    private static void UpdateWealth(JsonData data)
    {
        UserData userData = NetManager.Instance().userData;
        // Absent keys leave the stored value as it was; the reply key count feeds adFreeGoldcount.
        if (data.ContainsKey("gold"))
        {
            userData.gold = (int)data["gold"];
        }
        if (data.ContainsKey("roomcard"))
        {
            userData.roomcard = (int)data["roomcard"];
        }
        if (data.ContainsKey("count"))
        {
            userData.adFreeGoldcount = (int)data["count"];
        }
    }

    // 进入大厅时，上一个场景还没回复的请求（如登录时的账号状态检查）不再等待
    public void StopCheckUserSuspended()
    {
        // Stops every request running on WebManager's shared runner, not only the suspension
        // check; requests started through SendBoardWebRequest run elsewhere and continue.
        WebManager.Instance().StopRequests();
    }

    // 活跃标记（切到后台、退出应用时关闭）
    public void SendChangeActiveService(bool active)
    {
        WWWForm form = NewForm();
        // Sent as 1 or 0; the reply is ignored on success, but a failure still shows its message.
        form.AddField("active", active ? 1 : 0);
        Post("user/changeActive", form, null);
    }

    // 设备的位置（GPS）
    public void SendUpdateLocationService(float latitude, float longitude, float altitude)
    {
        WWWForm form = NewForm();
        // Invariant culture keeps a dot as the decimal separator on any device locale, so 31.5
        // never becomes 31,5.
        form.AddField("latitude", latitude.ToString(CultureInfo.InvariantCulture));
        form.AddField("longitude", longitude.ToString(CultureInfo.InvariantCulture));
        form.AddField("altitude", altitude.ToString(CultureInfo.InvariantCulture));
        Post("user/updateLocation", form, null);
    }

    // 跟随：查询这个用户所在的房间（游戏、房间号、密码）
    public void SendFollowAndGetUserRoomInfo(int targetUserid)
    {
        WWWForm form = NewForm();
        form.AddField("targetuserid", targetUserid);
        // The failure handler ignores the reply, and because a handler is given, WebManager shows
        // no error_message.
        Post("user/getUserRoomInfo", form, GlobalListener.FollowAndGetUserRoomInfoSuccess, reply => GlobalListener.FollowAndGetUserRoomInfoFailure());
    }

    // 大厅与房间
    public void SendGetRoomListService(int page)
    {
        WWWForm form = NewGameForm();
        form.AddField("page", page);
        // The page is captured so ShowRooms knows where in the list these rooms go.
        Post("room/getRoomList", form, data => ShowRooms(data, page));
    }

    // 比赛房间一次全部返回（page 为 0）
    public void SendGetRaceRoomListService(int page)
    {
        WWWForm form = NewGameForm();
        form.AddField("page", page);
        Post("race/getRaceRoomList", form, data => ShowRooms(data, page));
    }

    // 第 page 页的房间替换列表中这一页及以后的房间，再请求同一页时不会重复；没有这一页时列表不变
    private void ShowRooms(JsonData data, int page)
    {
        List<RoomItemData> rooms = NetManager.Instance().userData.roomItemDataList;
        // Page 1 starts at index 0 and page 3 at 36; page 0 also gives 0, so the race list
        // replaces everything.
        int from = Math.Max(0, (page - 1) * RoomsPerPage);
        // E.g. page 2 with 40 rooms stored and totalPage 3: indexes 18 to 39 are removed and the
        // new rooms appended. With only 10 stored, nothing is removed and page 2 lands at index
        // 10. A page beyond totalPage changes nothing, but the hall still refreshes.
        if (page <= (int)data["totalPage"])
        {
            if (rooms.Count > from)
            {
                rooms.RemoveRange(from, rooms.Count - from);
            }
            rooms.AddRange(To<List<RoomItemData>>(data["roomList"]));
        }

        HallDlg hall = Shown<HallDlg>("Canvas/Hall");
        if (hall != null)
        {
            hall.RefreshRooms((int)data["totalPage"]);
        }
    }

    public void SendFastJoinRoomService()
    {
        // Fast join sends no room id or password, only the user and game ids.
        Join("room/fastJoin", NewGameForm());
    }

    public void SendJoinRoomService(int roomid, string pwd)
    {
        WWWForm form = NewGameForm();
        form.AddField("roomid", roomid);
        form.AddField("password", pwd);
        Join("room/joinRoom", form);
    }

    // 等待加入的回复时显示加载框；金币不够时（回复的 data 带 needgold）打开金币不足对话框
    private void Join(string path, WWWForm form)
    {
        // Found even when hidden; null if this scene has no LoadingDlg, and every later use checks
        // for that.
        LoadingDlg loading = InCanvas<LoadingDlg>("LoadingDlg");
        if (loading != null)
        {
            loading.gameObject.SetActive(true);
            loading.ShowLoadingDlg(LoadingDlg.ShowType.eJoinRoom);
        }
        Post(path, form, data =>
        {
            // The loading box is closed before the room is entered or an error is shown.
            CloseLoading(loading);
            EnterRoom(data);
        }, reply =>
        {
            CloseLoading(loading);
            JsonData data = reply.ContainsKey("data") ? reply["data"] : null;
            NotEnoughGoldDlg notEnoughGold = InCanvas<NotEnoughGoldDlg>("NotEnoughGold");
            // A needgold value opens the dialog only when the scene has one; otherwise the
            // error_message is shown instead.
            if (data != null && data.IsObject && data.ContainsKey("needgold") && notEnoughGold != null)
            {
                notEnoughGold.Refresh((int)data["needgold"]);
            }
            else
            {
                CommonFunc.ShowMessage(ErrorMessage(reply));
            }
        });
    }

    private static void CloseLoading(LoadingDlg loading)
    {
        if (loading != null)
        {
            loading.CloseLoadingDlg(LoadingDlg.ShowType.eJoinRoom);
        }
    }

    // 加入成功：记下房间和成员，连上房间服务器和语音房间，进入房间页
    private void EnterRoom(JsonData data)
    {
        // SetRoom must come first, because JoinVoice reads the room id and member list it stores.
        SetRoom(data);
        NetManager.Instance().ConnectRoom();
        JoinVoice();
        HallDlg hall = Shown<HallDlg>("Canvas/Hall");
        if (hall != null)
        {
            // If the hall is not shown, the room data and connections are still set, but no page
            // opens.
            hall.EnterRoom();
        }
    }

    // data: {"room":{roomid, title, password}, "members":[RoomMemberData...]}
    private void SetRoom(JsonData data)
    {
        UserData userData = NetManager.Instance().userData;
        // Both are replaced with new instances, so anything holding the old member list keeps
        // stale data.
        userData.curRoomData = To<RoomData>(data["room"]);
        userData.roomMemberDataList = To<List<RoomMemberData>>(data["members"]);
    }

    // 语音房间以房间号为名；不在成员（座位）里的是观战，不开麦
    private void JoinVoice()
    {
        GVoiceController voice = GVoiceController.Instance();
        if (voice == null)
        {
            return;
        }
        UserData userData = NetManager.Instance().userData;
        // Watch mode is on when the user's id is absent from the members: e.g. with members 3 and
        // 8 and userid 5, the user joins as a watcher, and room 1024 uses the voice room name
        // "1024".
        voice.SetWatchMode(!userData.roomMemberDataList.Exists(m => m.userid == userData.userid));
        voice.JoinRoom(userData.curRoomData.roomid.ToString());
    }

    public void SendReadyService(int roomid)
    {
        WWWForm form = NewForm();
        form.AddField("roomid", roomid);
        // No success handler; only a failed reply shows its message.
        Post("room/ready", form, null);
    }

    // 游戏提示信息，每个游戏取一次
    public void SendGetGameConfigService()
    {
        Post("game/getGameConfig", NewGameForm(), data =>
        {
            GameData.GameTip tip = To<GameData.GameTip>(data);
            List<GameData.GameTip> tips = NetManager.Instance().userData.gameTipList;
            // Removing by gameid before adding keeps at most one tip per game, the newest.
            tips.RemoveAll(t => t.gameid == tip.gameid);
            tips.Add(tip);
        });
    }

    // 购买商品（局卡），回复带回金币和局卡的数量
    public void SendBuyGoodsService(int goodsId, int num)
    {
        WWWForm form = NewForm();
        form.AddField("goodsid", goodsId);
        form.AddField("num", num);
        Post("shop/buyGoods", form, data =>
        {
            // The reply's gold and room card counts overwrite the local ones; the cost is not
            // computed here.
            UpdateWealth(data);
            CommonFunc.ShowMessage("购买成功");
        });
    }

    // 邀请：打开的邀请框（房间页上创建的）
    private static InviteSubDlg InviteDlg()
    {
        // FindObjectOfType returns only an active instance, so replies arriving after the invite
        // box closes reach no dialog.
        return UnityEngine.Object.FindObjectOfType<InviteSubDlg>();
    }

    public void SendQueryRecentOnlineUsers()
    {
        Post("user/getRecentOnlineUsers", NewGameForm(), data =>
        {
            InviteSubDlg dlg = InviteDlg();
            if (dlg != null)
            {
                // The raw data goes to the dialog; UserData.recentOnlineUsersList is not updated
                // here.
                dlg.QueryRecentOnlineUsersSuccess(data);
            }
        });
    }

    public void SendGangsdkGetFriendListRequest()
    {
        Post("friend/getFriendList", NewForm(), data =>
        {
            // The friend list is stored even when no invite box is open.
            FriendData.Instance().FriendDefaultList = To<List<FriendData.FriendBean>>(data);
            InviteSubDlg dlg = InviteDlg();
            if (dlg != null)
            {
                dlg.GangSDKGetFriendsSuccessCallback();
            }
        });
    }

    // targetUserids: 逗号分隔的用户 id；userType: 1 好友，2 最近在线的玩家
    public void SendInviteUsers(string targetUserids, string nickname, string gameName, int roomid, string password, string title, int userType)
    {
        WWWForm form = NewForm();
        form.AddField("targetuserids", targetUserids);
        form.AddField("nickname", nickname);
        form.AddField("gamename", gameName);
        form.AddField("roomid", roomid);
        form.AddField("password", password);
        form.AddField("title", title);
        form.AddField("usertype", userType);
        Post("user/inviteUsers", form, data =>
        {
            InviteSubDlg dlg = InviteDlg();
            if (dlg != null)
            {
                dlg.InviteUserSuccess();
            }
        }, reply =>
        {
            // Success and failure both notify the dialog; failure shows the error text first.
            CommonFunc.ShowMessage(ErrorMessage(reply));
            InviteSubDlg dlg = InviteDlg();
            if (dlg != null)
            {
                dlg.InviteUserFailure();
            }
        });
    }

    // 成就
    public void SendGetAllUserAchievementService()
    {
        Post("achievement/getAllUserAchievement", NewForm(), data =>
        {
            // The whole list is replaced by the server's copy before the page refreshes.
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
            // Looked up by achievementid, unlike GetAchievementItemDataByid, which uses series.
            // Only the local flag is set, without refetching; if the item is missing, the flag is
            // skipped but success is still shown.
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
            // Replaced as a whole; the competition page refreshes only if shown.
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
            // Mode and game id change before SetRoom, so NewGameForm requests after this carry the
            // competition game; competitionGameID must already hold it, since ResetData leaves it
            // 0.
            userData.competitionMode = true;
            userData.gameid = userData.competitionGameID;
            SetRoom(data);
            NetManager.Instance().ConnectRoom();
            JoinVoice();
            // Unlike EnterRoom, HallDlg.EnterRoom is not called here; the hall scene is reloaded
            // instead.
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
            // The reply data is the score list itself, and it replaces the previous one.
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
        // Matched by raceInfo.raceid; a race not already listed is not added, though the page
        // still refreshes.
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

    // 金币：今天还能免费领取的次数（金币不足对话框显示）
    public void SendAdGetCount()
    {
        Post("ad/getAdCount", NewForm(), data =>
        {
            UpdateWealth(data);
            // The free-get part of the dialog refreshes only while the dialog is shown.
            NotEnoughGoldDlg dlg = Shown<NotEnoughGoldDlg>("Canvas/NotEnoughGold");
            if (dlg != null)
            {
                dlg.RefreshFreeGet();
            }
        });
    }

    // 看广告领金币之前先问服务器今天还能不能领，能领才播放广告
    public void SendAdCanGetGold()
    {
        // A refused claim comes back as a failed reply, so its error_message is shown and the ad
        // does not play.
        Post("ad/canGetGold", NewForm(), data => CommonFunc.PlayAdsInHall());
    }

    // 广告看完，领取广告的金币
    public void SendAdGold()
    {
        Post("ad/getAdGold", NewForm(), data =>
        {
            // The new balance replaces the stored gold before the message shows.
            UpdateWealth(data);
            CommonFunc.ShowMessage("观看完成，获得金币");
        });
    }

    public void SendGetFreeGold()
    {
        Post("ad/getFreeGold", NewForm(), data =>
        {
            UpdateWealth(data);
            CommonFunc.ShowMessage("领取成功");
        });
    }
}
