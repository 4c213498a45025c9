/*
 * Runs the hall's dialogs, the global listener, voice, the scene bundle and small UI behaviours
 * end to end. The constructor fills a temporary folder with JSON replies copied from the data
 * folder, plus a user file, and starts a local game server that answers from that folder. It also
 * resets the NetManager singleton and the ad flags; Dispose puts back the statics the tests change
 * and deletes the folder. A test writes its replies with Reply or Refuse before the action that
 * sends the request, calls Start, then drives the UI through HostApp.Execute commands (click,
 * type, key, focus, pause). Results are checked through the server's request log, dialog texts,
 * the current toast and the user's data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Fabric.Crashlytics;
using gcloud_voice;
using GameServerStub;
using LitJson;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The dialogs, the global listener, voice, the asset bundle and the small behaviours, through the host's start (sign-in,
// voice setup) and its Hall/Shop/Login scenes, against the server stand-in (tests/data/hall copied to a temp folder).
// Paths below are under the scene's Canvas.
public class DialogTests : IDisposable
{
    /// <summary>
    /// Me is the query prefix that every logged request for user 1001 starts with, matching the
    /// user file written in the constructor.
    /// </summary>
    const string Me = "userid=1001", Invite = "Room/Invite/";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder and
    /// its own reply files.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "dialogtests-" + Guid.NewGuid().ToString("N"));
    readonly GameServer server;
    /// <summary>
    /// These statics are captured before any test changes them, and Dispose writes them back. The
    /// bundle test sets persistentDataPath itself.
    /// </summary>
    readonly string webServerUrl = NetManager.webServerUrl, persistent = Application.persistentDataPath;
    readonly int roomServerPort = NetManager.roomServerPort;
    /// <summary>
    /// Set by Start from the started host's NetManager. Tests read its gold, room and voice fields
    /// after the server answers.
    /// </summary>
    UserData user;

    /// <summary>
    /// CallerFilePath fills self with this source file's path, so the data folder beside the tests
    /// is found wherever they run from.
    /// </summary>
    static string DataDir([CallerFilePath] string self = "") => Path.Combine(Path.GetDirectoryName(self), "data", "hall");

    public DialogTests()
    {
        // Each reply file keeps its relative path with the extension dropped, because Write adds
        // ".json" back. For example, a file x/y.json in the data folder becomes dir/x/y.json.
        string data = DataDir();
        foreach (string file in Directory.GetFiles(data, "*.json", SearchOption.AllDirectories))
        {
            Write(Path.ChangeExtension(Path.GetRelativePath(data, file), null), File.ReadAllText(file));
        }
        // Written after the copies, so it replaces any user file taken from the data folder.
        // userid 1001 matches Me, gameid 14 appears in the recent-users and join queries, and
        // roomCardData (id 3, goldnum 10) gives the room-card goodsid and price.
        Write("user", "{\"userid\":1001,\"nickname\":\"玩家1001\",\"gameid\":14,\"gold\":100,\"roomCardData\":{\"id\":3,\"goldnum\":10}}");
        // The ports are not fixed here. Tests read them back through BaseUrl, RoomPort and
        // HttpPort.
        server = new GameServer(dir);
        server.Start(0, 0);
        // The singleton outlives a test, so its state is reset here: the game is open, the
        // loudspeaker queue is new, and no join, jump or record mode is left over from an earlier
        // test.
        NetManager net = NetManager.Instance();
        net.systemConfigData = new SystemConfigData { isOpenGame = true };
        net.netLoudspeaker = new NetLoudspeaker();
        net.joinRoomMode = net.jumpMode = net.enterRecordMode = false;
        // Ads are ready and the shown list is emptied, so each Advertisement.Shown assertion sees
        // only this test's ads.
        Advertisement.Ready = true;
        Advertisement.Shown.Clear();
    }

    public void Dispose()
    {
        // Clients are dropped before the server stops. The folder is deleted last, once the server
        // that answers from it is stopped.
        NetManager.Instance().ResetAllClient();
        NetManager.webServerUrl = webServerUrl;
        NetManager.roomServerPort = roomServerPort;
        Application.persistentDataPath = persistent;
        // The bundle test adds this host mapping; removing a key that is absent does nothing.
        Engine.HostMap.Remove("assets.example");
        Advertisement.Ready = true;
        server.Stop();
        Directory.Delete(dir, true);
    }

    void Start(string scene = "Hall")
    {
        // Each call restarts the host with the user file, the web URL and the room address. user
        // is fetched again afterwards because the bundle test starts twice.
        HostApp.Start(HostApp.Parse(new[] { scene, "--user", Path.Combine(dir, "user.json"), "--web", server.BaseUrl, "--room", "127.0.0.1:" + server.RoomPort }));
        user = NetManager.Instance().userData;
    }

    void Write(string path, string json)
    {
        // Nested paths such as user/inviteUsers need their folder created first. Tests rewrite a
        // reply after Start and expect the next request to get the new one.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, path + ".json")));
        File.WriteAllText(Path.Combine(dir, path + ".json"), json);
    }

    /// <summary>
    /// data is spliced in unquoted, so callers pass JSON text. For example, Reply("ad/getAdCount",
    /// "{\"count\":2}") yields data {"count":2}.
    /// </summary>
    void Reply(string path, string data) => Write(path, "{\"success\":true,\"error_message\":\"\",\"data\":" + data + "}");

    /// <summary>
    /// The client shows error_message as its toast. The join refusal also passes a data object
    /// carrying needgold.
    /// </summary>
    void Refuse(string path, string message, string data = "null") => Write(path, "{\"success\":false,\"error_message\":\"" + message + "\",\"data\":" + data + "}");

    /// <summary>
    /// Matches one whole log line exactly, so the expected query must list every parameter with its
    /// value, in the order sent.
    /// </summary>
    bool Sent(string request) => server.Log.Contains("HTTP /" + request);

    /// <summary>
    /// A prefix match: it counts every request to the path, whatever its parameters.
    /// </summary>
    int Count(string path) => server.Log.Count(l => l.StartsWith("HTTP /" + path));

    /// <summary>
    /// Execute returns an empty string on success. A disabled target returns "disabled:
    /// &lt;path&gt;\n", which Do turns into a failed assertion.
    /// </summary>
    static void Do(string command) => Assert.Equal("", HostApp.Execute(command));

    static void Click(string path) => Do("click Canvas/" + path);

    static void Escape() => Do("key Escape");

    static GameObject Go(string path) => HostApp.Find("Canvas/" + path);

    /// <summary>
    /// Go returns null for a missing or destroyed object, so the null check comes first and such a
    /// panel counts as not shown.
    /// </summary>
    static bool Shown(string path) => Go(path) != null && Go(path).activeInHierarchy;

    static string Text(string path) => Go(path).GetComponent<Text>().text;

    /// <summary>
    /// Null when no toast is up, which lets tests assert that nothing was said.
    /// </summary>
    static string Message() => Shown("toast(Clone)") ? Text("toast(Clone)/Text") : null;

    static T Dlg<T>(string path) where T : Component => Go(path).GetComponent<T>();

    [Fact]
    public void BuyRoomCardsShowsPriceAndTotalBuysAndWatchesAnAd()
    {
        Start();
        Click("Hall/Top/ButtonRoomCard");
        // The price comes from goldnum 10, the quantity starts at 1, and the total is 1×10=10.
        Assert.Equal(new[] { "价格：10金币", "1", "需要消耗的金币：10\u0003" }, new[] { "Detail", "InputField/Text", "Gold" }.Select(t => Text("BuyRoomCard/" + t)));
        // Typing 3 recomputes the total as 3×10=30 before anything is bought.
        Do("type Canvas/BuyRoomCard/InputField 3");
        Assert.Equal("需要消耗的金币：30\u0003", Text("BuyRoomCard/Gold"));
        // The reply's gold and roomcard overwrite the user's values when the buy returns.
        Reply("shop/buyGoods", "{\"gold\":70,\"roomcard\":5}");
        Click("BuyRoomCard/ButtonBuy");
        // goodsid=3 is roomCardData.id and num is the typed quantity.
        Assert.True(Sent("shop/buyGoods " + Me + "&goodsid=3&num=3"));
        Assert.Equal(new[] { 70, 5 }, new[] { user.gold, user.roomcard });
        Assert.Equal("购买成功", Message());
        Click("BuyRoomCard/ButtonClose");
        Assert.False(Shown("BuyRoomCard"));

        // Reopened with 1 again. A finished ad gets the ad's gold; without an ad ready it says so.
        Click("Hall/Top/ButtonRoomCard");
        // The quantity resets to 1 on reopening; the 3 typed earlier is gone.
        Assert.Equal("1", Text("BuyRoomCard/InputField/Text"));
        Reply("ad/getAdGold", "{\"gold\":90}");
        Click("BuyRoomCard/ButtonAd");
        // The dialog closes as the ad plays. After the ad finishes, the user's gold becomes the 90
        // from getAdGold.
        Assert.False(Shown("BuyRoomCard"));
        Assert.Equal(new[] { "rewardedHall" }, Advertisement.Shown);
        Assert.True(Sent("ad/getAdGold " + Me) && user.gold == 90);
        Advertisement.Ready = false;
        Click("Hall/Top/ButtonRoomCard");
        Click("BuyRoomCard/ButtonAd");
        Assert.Equal("暂时没有可以观看的广告，请稍后再试", Message());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Both rows give a total of 0, so no buy request is sent and the "more than 0" toast shows
    /// instead.
    /// </summary>
    [Theory]
    [InlineData("", 0)]
    [InlineData("0", 0)]
    public void RoomCardTotalIsQuantityTimesPriceAndOnlyMoreThanZeroIsBought(string quantity, int total)
    {
        Start();
        Click("Hall/Top/ButtonRoomCard");
        Do("type Canvas/BuyRoomCard/InputField " + quantity);
        Assert.Equal("需要消耗的金币：" + total + "\u0003", Text("BuyRoomCard/Gold"));
        Click("BuyRoomCard/ButtonBuy");
        Assert.Equal(total > 0 ? 1 : 0, Count("shop/buyGoods"));
        Assert.Equal(total == 0, Message() == "输入的局卡数量需要大于0！");
    }

    [Fact]
    public void NotEnoughGoldOpensOnARefusedJoinWithTheFreeCountAndItsButtons()
    {
        const string Dlg = "NotEnoughGold/";
        // The refusal carries needgold 500, which the dialog prints. Opening the dialog also
        // fetches the ad count, 2, for the free button's label.
        Refuse("room/joinRoom", "金币不足", "{\"needgold\":500}");
        Reply("ad/getAdCount", "{\"count\":2}");
        Start();
        Click("Hall/ScrollView/Content/RoomItem");
        Assert.Equal("此房间需要拥有<color=#0098d7ff>500</color>金币才能游戏", Text(Dlg + "Need"));
        Assert.True(Sent("ad/getAdCount " + Me));
        Assert.Equal("(2)免费领取", Text(Dlg + "ButtonGetFree/Text"));
        // After a refused join, neither the room nor the loading dialog remains.
        Assert.False(Shown("Room") || Shown("LoadingDlg"));
        // The free-gold reply sets both gold and adFreeGoldcount.
        Reply("ad/getFreeGold", "{\"gold\":600,\"count\":1}");
        Click(Dlg + "ButtonGetFree");
        Assert.Equal(new[] { 600, 1 }, new[] { user.gold, user.adFreeGoldcount });
        Assert.Equal("领取成功", Message());

        // No free gold left: disabled. Recharge opens the exchange dialog. The ad plays only if the server allows.
        Reply("ad/getAdCount", "{\"count\":0}");
        // Reopens the dialog directly rather than through another refused join. Each open fetches
        // the ad count again, so the reply of 0 empties the label and disables the button.
        Action open = () => Dlg<NotEnoughGoldDlg>("NotEnoughGold").Refresh(300);
        open();
        Engine.Run(0.2f);
        Assert.Equal("", Text(Dlg + "ButtonGetFree/Text"));
        Assert.Equal("disabled: Canvas/" + Dlg + "ButtonGetFree\n", HostApp.Execute("click Canvas/" + Dlg + "ButtonGetFree"));
        Click(Dlg + "ButtonRecharge");
        Assert.True(Shown("ExchangeDiamond") && !Shown("NotEnoughGold"));
        // When canGetGold is refused, its message shows and no ad plays; the "{}" success reply
        // below lets the ad play.
        Refuse("ad/canGetGold", "今天的次数已用完");
        open();
        Click(Dlg + "ButtonAd");
        Assert.Equal("今天的次数已用完", Message());
        Assert.Empty(Advertisement.Shown);
        Reply("ad/canGetGold", "{}");
        open();
        Click(Dlg + "ButtonAd");
        Assert.Equal(new[] { "rewardedHall" }, Advertisement.Shown);
        open();
        Click(Dlg + "ButtonClose");
        Assert.False(Shown("NotEnoughGold"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The exact logged invite query. targetuserids lists the selected users and usertype is 1 from
    /// the friends tab and 2 from the recent tab.
    /// </summary>
    bool Invited(string ids, int type) =>
        Sent("user/inviteUsers " + Me + "&targetuserids=" + ids + "&nickname=玩家1001&gamename=卡坦岛&roomid=101&password=&title=卡坦岛 101&usertype=" + type);

    /// <summary>
    /// Turns on the toggle of the list cell at that index.
    /// </summary>
    static void Select(int cell) => Go(Invite + "Info/ScrollView/Content").transform.GetChild(cell).GetComponent<Toggle>().isOn = true;

    /// <summary>
    /// Joins every text in the list in order, for example "u1,u2,u3".
    /// </summary>
    static string Cells() => string.Join(",", Go(Invite + "Info/ScrollView/Content").GetComponentsInChildren<Text>().Select(t => t.text));

    static Color Tab(string tab) => Go(Invite + "Info/ToggleGroup/" + tab + "/Label").GetComponent<Text>().color;

    /// <summary>
    /// Each entry has key = i, gameuserid = i+1000 and nickname "u"+i. Users("friendid", 1) gives
    /// [{"friendid":1,"gameuserid":1001,"nickname":"u1"}].
    /// </summary>
    static string Users(string key, params int[] ids) => "[" + string.Join(",", ids.Select(i => "{\"" + key + "\":" + i + ",\"gameuserid\":" + (i + 1000) + ",\"nickname\":\"u" + i + "\"}")) + "]";

    void EnterAndInvite()
    {
        Start();
        Click("Hall/RightSide/ButtonQuick");
        Click("Room/ImageTop/ButtonInvite");
    }

    [Fact]
    public void InviteListsFriendsAndRecentUsersAndSendsTheSelectedWithTheRoom()
    {
        Reply("friend/getFriendList", Users("friendid", 1, 2, 3));
        Reply("user/getRecentOnlineUsers", Users("userid", 3001, 3002));
        Reply("user/inviteUsers", "{}");
        EnterAndInvite();
        Assert.True(Sent("friend/getFriendList " + Me));
        Assert.Equal("u1,u2,u3", Cells());
        Select(0);
        Select(2);
        Click(Invite + "ButtonInvite");
        // Cells 0 and 2 are friends 1 and 3, sent as their gameuserids 1001 and 1003.
        Assert.True(Invited("1001,1003", 1));
        Assert.Equal("邀请成功", Message());
        // A successful invite destroys the panel, so Go finds nothing.
        Assert.Null(Go("Room/Invite"));

        // The recent-users tab loads from the server and switches the tab colours; it sends the users' ids.
        Click("Room/ImageTop/ButtonInvite");
        Click(Invite + "Info/ToggleGroup/Recent");
        Assert.True(Sent("user/getRecentOnlineUsers " + Me + "&gameid=14"));
        Assert.Equal("u3001,u3002", Cells());
        // The selected tab's label turns white and the other takes the 0f739dff colour.
        Assert.Equal(new[] { CommonFunc.HexToColor("0f739dff"), CommonFunc.HexToColor("ffffffff") }, new[] { Tab("Friends"), Tab("Recent") });
        Select(1);
        Click(Invite + "ButtonInvite");
        Assert.True(Invited("3002", 2));
        Click("Room/ImageTop/ButtonInvite");
        Click(Invite + "ButtonClose");
        Assert.Null(Go("Room/Invite"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InviteSaysWhenNobodyIsSelectedOrThereIsNoRoomOrTheServerRefuses()
    {
        Reply("friend/getFriendList", Users("friendid", 1));
        Reply("user/getRecentOnlineUsers", Users("userid", 3001));
        Refuse("user/inviteUsers", "对方不在线");
        EnterAndInvite();
        // The four cases run in turn on one open panel. Nothing is selected; then a selection is
        // refused by the server; then the Recent tab has nothing selected; then room id 0 with
        // Friends reselected. Only the second case reaches the server.
        string[] expected = { "你还没有选择好友~！", "对方不在线", "你还没有选择玩家~！", "获取邀请信息异常，请退出游戏再试" };
        Action[] before = { () => { }, () => Select(0), () => Click(Invite + "Info/ToggleGroup/Recent"),
            () => { user.curRoomData.roomid = 0; Click(Invite + "Info/ToggleGroup/Friends"); } };
        for (int i = 0; i < 4; i++)
        {
            before[i]();
            Click(Invite + "ButtonInvite");
            Assert.Equal(expected[i], Message());
        }
        Assert.Equal(1, Count("user/inviteUsers"));
        // A refusal or a missing selection leaves the invite panel open.
        Assert.NotNull(Go("Room/Invite"));

        // Nobody to list.
        Reply("friend/getFriendList", "[]");
        Reply("user/getRecentOnlineUsers", "[]");
        Click(Invite + "Info/ToggleGroup/Recent");
        Assert.Equal("暂时没有符合的玩家", Message());
        Click(Invite + "Info/ToggleGroup/Friends");
        Assert.Equal("你还有没添加好友，添加好友后可查看", Message());
    }

    /// <summary>
    /// Fills three rows and 12 rounds. Row 1 is user 1001 with its gains and the given standing.
    /// Only row 0 has an avatar URL, which the server serves from dir/avatar/1002.
    /// </summary>
    GameOverDlg GameOver(bool clickable, int myStanding)
    {
        Go("GameOver").SetActive(true);
        Dlg<GameOverDlg>("GameOver").ShowDlg(clickable, 12, new List<PlayerGameResult>
        {
            new PlayerGameResult { userid = 1002, nickname = "乙", score = 6, avatarUrl = server.BaseUrl + "avatar/1002" },
            new PlayerGameResult { userid = 1001, nickname = "我", score = 10, addExp = 30, addGold = 20, addStanding = myStanding },
            new PlayerGameResult { userid = 1003, nickname = "丙", score = 4 },
        });
        return Dlg<GameOverDlg>("GameOver");
    }

    [Fact]
    public void GameOverShowsTheRowsMyGainsAndTheAdButtonsAndContinues()
    {
        Directory.CreateDirectory(Path.Combine(dir, "avatar"));
        File.WriteAllText(Path.Combine(dir, "avatar", "1002"), "png");
        Start();
        // Both scenes are built like the hall so that they hold the GameOver dialog.
        Engine.RegisterScene("Game", HallScene.Build);
        Engine.RegisterScene("CatanIsland", HallScene.Build); // the replay's game scene, holding the dialog
        SceneManager.LoadScene("Game");
        GameOver(true, 5);
        Assert.Equal("本局游戏共经历 12 轮", Text("GameOver/Round"));
        Assert.Equal(new[] { "乙6分", "我10分", "丙4分" }, Enumerable.Range(0, 3).Select(i => Text("GameOver/Players/" + i + "/Nickname") + Text("GameOver/Players/" + i + "/ScoreBg/Score")));
        // A fourth row exists but stays hidden with three players.
        Assert.False(Shown("GameOver/Players/3/Nickname") || Shown("GameOver/Players/3/ScoreBg"));
        // FlagMe marks only row 1, the row whose userid is 1001.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => Shown("GameOver/Players/" + i + "/FlagMe")));
        Assert.Equal(new[] { "30", "20", "5" }, new[] { "Exp", "Gold", "Standing" }.Select(t => Text("GameOver/" + t)));
        // A positive standing offers the diamond ad. The loss below, -5, offers the protect ad
        // instead.
        Assert.True(Shown("GameOver/ButtonDiamond") && !Shown("GameOver/ButtonProtect"));
        Click("GameOver/ButtonShare");
        Assert.Equal("暂时不支持分享", Message());
        Assert.Equal(new[] { true, false }, new[] { 0, 1 }.Select(i => Go("GameOver/Players/" + i + "/Skin").GetComponent<Image>().sprite != null));
        Click("GameOver/ButtonDiamond");
        Assert.Equal(new[] { "rewardedDiamond" }, Advertisement.Shown);
        Assert.False(Shown("GameOver/ButtonDiamond"));
        Click("GameOver/ButtonContinue");
        Assert.Equal("Hall", Engine.ActiveScene);

        // A loss offers the protect ad; in a replay, continue returns to where the replay started.
        SceneManager.LoadScene("Game");
        // A replay started from Game with an empty record list. Continue then returns to Game
        // rather than the Hall, and replay mode ends.
        CommonFunc.StartReplay("[]");
        Engine.Run(0.2f);
        GameOver(true, -5);
        Assert.True(Shown("GameOver/ButtonProtect") && !Shown("GameOver/ButtonDiamond"));
        Click("GameOver/ButtonContinue");
        Assert.Equal("Game", Engine.ActiveScene);
        Assert.False(CommonFunc.IsInReplayMode());

        // Not clickable: no ad button, no share.
        GameOver(false, 5);
        Assert.False(Shown("GameOver/ButtonProtect") || Shown("GameOver/ButtonDiamond"));
        Click("GameOver/ButtonShare");
        Assert.Null(Message());
    }

    [Fact]
    public void LoadingShowsDuringAJoinSpinsClosesByTypeAndAfter30Seconds()
    {
        Start();
        // The quick join shows the loading dialog until the join completes, which takes under 0.1
        // s.
        Dlg<HallDlg>("Hall").OnClick_Quick();
        Assert.True(Shown("LoadingDlg"));
        Engine.Run(0.1f);
        Assert.True(!Shown("LoadingDlg") && Shown("Room"));

        LoadingDlg dlg = Dlg<LoadingDlg>("LoadingDlg");
        dlg.gameObject.SetActive(true);
        // After one second of spinning, the image's z angle is 180, compared to whole degrees.
        dlg.ShowLoadingDlg(LoadingDlg.ShowType.eJoinRoom);
        Engine.Run(1f);
        Assert.Equal(180f, dlg.loadingImage.transform.eulerAngles.z, 0);
        // Closing with eNone does not close a dialog opened as eJoinRoom. It stays until its
        // timeout: still shown at 1+28.5=29.5 s and gone by 30.5 s.
        dlg.CloseLoadingDlg(LoadingDlg.ShowType.eNone);
        Engine.Run(28.5f);
        Assert.True(Shown("LoadingDlg"));
        Engine.Run(1f);
        Assert.False(Shown("LoadingDlg"));
    }

    // Shows a panel as its opener would (none: what is open already), presses Escape, checks it closed and what shows.
    static void Back(string open, params string[] shown)
    {
        // Activating the panel stands for its opener. With null, Escape acts on whatever is open
        // already.
        if (open != null)
        {
            Go(open).SetActive(true);
        }
        Escape();
        // The joined names and open are only failure labels for the assertions.
        Assert.True(shown.All(Shown), string.Join(",", shown));
        Assert.False(open != null && Shown(open), open);
    }

    [Fact]
    public void EscapeInTheHallClosesTheTopPanelFirstAndAsksToQuitFromTheBottomBar()
    {
        Start();
        // Each page is shown with the Hall hidden, as its opener leaves it. Escape brings back
        // both Hall and HallBottom.
        foreach (string page in new[] { "OtherPlayer", "Rank", "Personal", "RecordInfo" })
        {
            Go("Hall").SetActive(false);
            Back(page, "Hall", "HallBottom");
        }
        // A pop-up over a page closes before the page.
        Click("HallBottom/ButtonPersonal");
        // BuyRoomCard over Personal closes first and leaves Personal; the next Escape closes
        // Personal.
        Back("BuyRoomCard", "Personal");
        Back(null, "Hall");
        Click("Hall/Top/ButtonRule");
        Back(null, "Hall");
        // The rule panel is destroyed on Escape, not just hidden.
        Assert.Null(Go("RuleIntroduce"));
        Click("Hall/RightSide/ButtonCompetition");
        Back(null, "Hall");

        // The room: its pop-up first, then leaving the room.
        Click("Hall/RightSide/ButtonQuick");
        Click("Room/ImageTop/ButtonInvite");
        Back(null, "Room");
        Assert.False(Shown("Room/Invite"));
        Back(null, "Hall");
        // Leaving the room through Escape also clears the room id to 0.
        Assert.True(!Shown("Room") && user.curRoomData.roomid == 0);

        // With nothing left to close, Escape asks to quit; the Back call's Escape then closes the
        // confirm without quitting.
        Escape();
        Assert.Equal("确定退出应用？", Text("ConfirmDlg(Clone)/Text"));
        Back(null, "Hall");
        Assert.False(Shown("ConfirmDlg(Clone)") || Engine.QuitRequested);
    }

    [Fact]
    public void EscapeInTheShopAndTheLoginSceneClosesPopUpsAndDialogsThenLeavesOrAsksToQuit()
    {
        Start("Shop");
        // Tip and BuyConfirm each close and leave Goods; a third Escape loads the Hall.
        Back("Tip", "Shop/Goods");
        Back("Shop/BuyConfirm", "Shop/Goods");
        Escape();
        Assert.Equal("Hall", Engine.ActiveScene);

        SceneManager.LoadScene("Login");
        // Adds a child named Window under PopWindow to act as an open pop-up, which Escape
        // destroys.
        Build.Node(Go("PopWindow").transform, "Window");
        Escape();
        Assert.Null(Go("PopWindow/Window"));
        Back("ReUseUI/Register", "MainPanel");
        Back("ReUseUI/Login", "MainPanel");
        // The first Escape opens the quit confirm, the next closes it, and the third reopens it
        // for ButtonConfirm. The confirmed quit also posts active=0.
        Escape();
        Assert.Equal("确定要退出应用吗？", Text("PopWindow/ConfirmDlg(Clone)/Text"));
        Escape();
        Assert.Null(Go("PopWindow/ConfirmDlg(Clone)"));
        Escape();
        Click("PopWindow/ConfirmDlg(Clone)/ButtonConfirm");
        Assert.True(Engine.QuitRequested);
        Assert.True(Sent("user/changeActive " + Me + "&active=0"));
    }

    /// <summary>
    /// Throws on every Update. One frame is enough to record it before the object is destroyed.
    /// </summary>
    class Broken : MonoBehaviour
    {
        void Update() => throw new InvalidOperationException("坏掉的更新");
    }

    [Fact]
    public void ErrorsAndExceptionsGoToCrashReportsAndFocusReportsTheActiveState()
    {
        Start();
        // Recorded is read and cleared only under its lock. Clearing it after Start leaves only
        // this test's entries.
        lock (Crashlytics.Recorded) Crashlytics.Recorded.Clear();
        Debug.Log("普通日志");
        Debug.LogError("坏了");
        GameObject broken = new GameObject("Broken");
        broken.AddComponent<Broken>();
        Engine.Step(HostApp.FrameTime);
        UnityEngine.Object.Destroy(broken);
        lock (Crashlytics.Recorded)
        {
            // The plain Log is not recorded. LogError is recorded as Error, and the thrown
            // exception as Exception with its type and message.
            Assert.Equal(new[] { "Error 坏了", "Exception InvalidOperationException: 坏掉的更新" }, Crashlytics.Recorded.Select(r => r.name + " " + r.reason));
        }
        Do("focus 0");
        Do("focus 1");
        // Split('&')[1] takes the parameter after userid, so the two focus changes must post
        // active=0 and then active=1.
        Assert.Equal(new[] { "active=0", "active=1" }, server.Log.Where(l => l.StartsWith("HTTP /user/changeActive")).Select(l => l.Split('&')[1]));
    }

    [Fact]
    public void PausePausesTheVoiceAndAfterMoreThan10SecondsComingBackChecksTheConnections()
    {
        Start();
        // A room id and a queued loudspeaker record give the resume something to reconnect and
        // something to show.
        user.curRoomData.roomid = 101;
        NetManager.Instance().netLoudspeaker.louderRecords.Add("喇叭：欢迎");
        // A 9-second pause is too short: resuming neither reconnects the room nor shows a toast.
        Do("pause 1");
        Assert.True(GCloudVoice.Engine.Paused);
        Engine.Run(9f);
        Do("pause 0");
        Assert.False(GCloudVoice.Engine.Paused);
        Assert.True(!server.Log.Contains("ROOM 1 connected") && Message() == null);

        // After 10.5 s paused, resuming connects the room server again. SpinUntil waits up to five
        // seconds for the code 101 message, and the queued record shows as a toast.
        Do("pause 1");
        Engine.Run(10.5f);
        Do("pause 0");
        Assert.True(SpinWait.SpinUntil(() => server.Log.Any(l => l.StartsWith("ROOM 1 {\"code\":101")), 5000));
        Assert.Equal("喇叭：欢迎", Message());
    }

    /// <summary>
    /// success is spliced in raw, so callers pass "false" or "true" followed by the data member.
    /// </summary>
    void Follow(string success)
    {
        Write("user/getUserRoomInfo", "{\"success\":" + success + "}");
        WebSendMessage.Instance().SendFollowAndGetUserRoomInfo(1002);
        Engine.Run(0.2f);
    }

    [Fact]
    public void FollowJumpsIntoTheUsersRoomOrSaysWhyNot()
    {
        Start();
        // No room, a game this version does not know, a refused query.
        string[] replies = { "true,\"data\":{\"gameid\":14,\"roomid\":0,\"password\":\"\"}", "true,\"data\":{\"gameid\":99,\"roomid\":5,\"password\":\"\"}", "false" };
        // A refused query gives the same message as a user with no room.
        string[] messages = { "当前用户不在游戏房间", "当前版本不支持,请更新", "当前用户不在游戏房间" };
        for (int i = 0; i < 3; i++)
        {
            Follow(replies[i]);
            Assert.Equal(messages[i], Message());
        }
        Assert.True(Sent("user/getUserRoomInfo " + Me + "&targetuserid=1002"));
        // Game 14 with room 102 joins using the returned password 1234, and the room opens.
        Follow("true,\"data\":{\"gameid\":14,\"roomid\":102,\"password\":\"1234\"}");
        Assert.True(Sent("room/joinRoom " + Me + "&gameid=14&roomid=102&password=1234"));
        Assert.True(Shown("Room"));
    }

    [Fact]
    public void LocationIsSentWhenTheDeviceGivesOne()
    {
        Start();
        GlobalListener listener = HostApp.Find("GlobalListener").GetComponent<GlobalListener>();
        // A location of all zeros sends nothing; only the second location reaches the server, with
        // its three values.
        Engine.SetLocation(true, 0f, 0f, 0f);
        listener.StartCoroutineForLocation();
        Engine.SetLocation(true, 31.25f, 121.5f, 4.5f);
        listener.StartCoroutineForLocation();
        Engine.Run(0.2f);
        Assert.Equal(new[] { "HTTP /user/updateLocation " + Me + "&latitude=31.25&longitude=121.5&altitude=4.5" }, server.Log.Where(l => l.Contains("updateLocation")));
    }

    [Fact]
    public void LoudspeakerRecordsPlay3SecondsAfterTheSwitchLoadsAGame()
    {
        Start();
        // The first record shows 3 s after the Switch scene loads (absent at 2.9 s, shown by 3.1
        // s). Each next record follows 3 s later, and the queue is empty after the last.
        NetManager.Instance().netLoudspeaker.louderRecords.AddRange(new[] { "甲：大家好", "乙：开局了" });
        Engine.RegisterScene("CatanIsland", HallScene.Build);
        SwitchScene.nextSceneName = "CatanIsland";
        SceneManager.LoadScene("Switch");
        Engine.Run(2.9f);
        Assert.Null(Message());
        Engine.Run(0.2f);
        Assert.Equal("甲：大家好", Message());
        Engine.Run(3f);
        Assert.Equal("乙：开局了", Message());
        Engine.Run(3f);
        Assert.Empty(NetManager.Instance().netLoudspeaker.louderRecords);
    }

    /// <summary>
    /// Seats follow the order given and voiceMemberID = seat×7. JoinReply(1001, 1002) gives seats 0
    /// and 1 with voice ids 0 and 7.
    /// </summary>
    void JoinReply(params int[] members) => Reply("room/fastJoin", "{\"room\":{\"roomid\":101},\"members\":"
        + JsonMapper.ToJson(members.Select((id, seat) => new RoomMemberData { userid = id, seatNum = seat, voiceMemberID = seat * 7 }).ToList()) + "}");

    [Fact]
    public void VoiceJoinsTheRoomSendsTheMemberIdShowsSpeakersSwitchesAndQuits()
    {
        JoinReply(1001, 1002);
        Start();
        GCloudVoiceEngine voice = GCloudVoice.Engine;
        // Voice is initialised at start with the user id as openid, in real-time mode.
        Assert.Equal(new object[] { true, "1001", GCloudVoiceMode.RealTime }, new object[] { voice.Inited, voice.OpenId, voice.Mode });
        Click("Hall/RightSide/ButtonQuick");
        Assert.True(voice.CurrentRoom == "101" && voice.MicOpen && voice.SpeakerOpen);
        Assert.Equal("麦克风：开 扬声器：开", Text("Room/Voice/Mic") + " " + Text("Room/Voice/Speaker"));
        Assert.Equal("连麦成功", Message());
        // The room server must receive a code 103 message whose nested JSON carries voiceMemberID
        // 1; the backslashes match its escaped quotes.
        Assert.True(SpinWait.SpinUntil(() => server.Log.Any(l => l.Contains("\"code\":103") && l.Contains("\\\"voiceMemberID\\\":1}")), 5000));

        foreach (int speaking in new[] { 1, 0 })
        {
            // Voice id 7 is seat 1, so only the second member's speakStatus follows the raised
            // flag; seat 0 stays false.
            voice.RaiseMemberVoice(new[] { 7, speaking });
            Engine.Step(HostApp.FrameTime);
            Assert.Equal(new[] { false, speaking == 1 }, user.roomMemberDataList.Select(m => m.speakStatus));
        }
        GVoiceController controller = GVoiceController.Instance();
        // || stops at the first true, so this holds only if every part is false. Both switches run
        // and each reports off; the next line's && likewise needs both to report on.
        Assert.False(controller.SwitchMic() || controller.SwitchSpeaker() || voice.MicOpen || voice.SpeakerOpen);
        Assert.True(controller.SwitchMic() && controller.SwitchSpeaker());
        // Leaving the room also quits the voice room and closes mic and speaker.
        Click("Room/ImageTop/ButtonReturn");
        Assert.True(voice.CurrentRoom == null && !voice.MicOpen && !voice.SpeakerOpen);
    }

    [Fact]
    public void AWatcherKeepsTheMicOffAndASecondJoinWaitsForThePendingOne()
    {
        // User 1001 is not among the members, so it watches: speaker on, and a mic that stays off
        // even when switched.
        JoinReply(1002, 1003);
        Start();
        Click("Hall/RightSide/ButtonQuick");
        GCloudVoiceEngine voice = GCloudVoice.Engine;
        Assert.True(voice.SpeakerOpen);
        Assert.False(voice.MicOpen || GVoiceController.Instance().SwitchMic() || voice.MicOpen);
        Assert.Equal("麦克风：关", Text("Room/Voice/Mic"));

        // After leaving, with watch mode off, two joins are asked at once. The second waits for
        // the first, and the voice room ends as 202.
        NetManager.Instance().RequestLeaveRoom();
        Engine.Run(0.1f);
        GVoiceController.Instance().SetWatchMode(false);
        GVoiceController.Instance().JoinRoom("201");
        GVoiceController.Instance().JoinRoom("202");
        Engine.Run(0.2f);
        Assert.True(voice.CurrentRoom == "202" && voice.MicOpen && voice.SpeakerOpen);

        // A quit asked twice quits once; after a failed join the next join goes through.
        GVoiceController controller = GVoiceController.Instance();
        // Two quits in a row must quit only once; the join to 203 then succeeds.
        controller.QuitRoom();
        controller.QuitRoom();
        Engine.Run(0.2f);
        controller.JoinRoom("203");
        Engine.Run(0.2f);
        Assert.Equal("203", voice.CurrentRoom);
        controller.QuitRoom();
        Engine.Run(0.2f);
        // Forces the next join to fail with a network error, whose toast shows. Resetting the code
        // lets the join to 205 go through.
        GCloudVoiceEngine.NextJoinCode = IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_NET_ERR;
        controller.JoinRoom("204");
        Engine.Run(0.2f);
        Assert.Equal("网络欠佳，连接语音服务器出现错误", Message());
        GCloudVoiceEngine.NextJoinCode = IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC;
        controller.JoinRoom("205");
        Engine.Run(0.2f);
        Assert.Equal("205", voice.CurrentRoom);
    }

    [Fact]
    public void TheTestButtonLoadsTheBundleFromTheCacheOrDownloadsAndSavesItThenLoadsItsScene()
    {
        // Routes the bundle's host to the local server's HTTP port, and puts the cache under the
        // temp folder.
        Engine.HostMap["assets.example"] = "127.0.0.1:" + server.HttpPort;
        Application.persistentDataPath = Path.Combine(dir, "persistent");
        // The server has no bundle yet: its error page is neither kept nor loaded.
        Start();
        Click("Hall/RightSide/ButtonTestBundle");
        Engine.Run(0.5f);
        Assert.Equal("Hall", Engine.ActiveScene);
        Assert.False(File.Exists(Path.Combine(dir, "persistent/UpdateCacheAndroid/scenebundle")));
        Directory.CreateDirectory(Path.Combine(dir, "assets/test/UpdateCacheAndroid"));
        // The bundle's content names the scene it loads, as the assertion after the click shows.
        File.WriteAllText(Path.Combine(dir, "assets/test/UpdateCacheAndroid/scenebundle"), "scene:SwitchTest");
        // Count stays 2 in both rounds: the failed try plus one download. The second start
        // therefore loads the saved file without downloading again.
        for (int i = 0; i < 2; i++)
        {
            Start();
            Click("Hall/RightSide/ButtonTestBundle");
            Engine.Run(0.5f);
            Assert.Equal("SwitchTest", Engine.ActiveScene);
            Assert.Equal("scene:SwitchTest", File.ReadAllText(Path.Combine(dir, "persistent/UpdateCacheAndroid/scenebundle")));
            Assert.Equal(2, Count("assets/test/UpdateCacheAndroid/scenebundle"));
        }
    }

    /// <summary>
    /// Steps 150 frames, samples one axis of the local position each frame, and returns its minimum
    /// and maximum.
    /// </summary>
    static float[] Swing(Component c, Func<Vector3, float> axis)
    {
        List<float> seen = new List<float>();
        for (int i = 0; i < 150; i++)
        {
            Engine.Step(HostApp.FrameTime);
            seen.Add(axis(c.transform.localPosition));
        }
        return new[] { seen.Min(), seen.Max() };
    }

    [Fact]
    public void AnimationsSwingAbout20EitherSideAndTheFitResizesTheNamedPanels()
    {
        Start();
        foreach (float[] range in new[] { Swing(new GameObject("lr").AddComponent<LeftRightAnimation>(), v => v.x), Swing(new GameObject("ud").AddComponent<UpDownAnimation>(), v => v.y) })
        {
            Assert.InRange(range[0], -22.1f, -20f);
            Assert.InRange(range[1], 20f, 22.1f);
        }

        Func<string, RectTransform> rect = path => Go(path).GetComponent<RectTransform>();
        float scroll = rect("Hall/ScrollView").anchorMax.y;
        // Resizes the named top bars to 148 and the bottom bar to 138. It lowers the scroll view's
        // top anchor by 0.042, moves the two offsets, and zeroes the grid spacing.
        HallFitScreen.FitiPhoneX(HostApp.Find("Canvas").transform);
        foreach (string top in new[] { "Hall/Top/ImageBG", "Room/ImageTop", "Personal/Top", "Rank/ImageTop", "RecordInfo/ImageBG", "Achievement/Top", "Competition/ImageTitleBg" })
        {
            Assert.Equal(148f, rect(top).sizeDelta.y);
        }
        Assert.Equal(138f, rect("HallBottom").sizeDelta.y);
        Assert.Equal(scroll - 0.042f, rect("Hall/ScrollView").anchorMax.y, 4);
        Assert.Equal(new[] { -332f, -170f }, new[] { rect("Room/PlayerInfoRoot").offsetMax.y, rect("Achievement/ImageBg").offsetMax.y });
        Assert.Equal(Vector2.zero, Go("Hall/ScrollView/Content").GetComponent<GridLayoutGroup>().spacing);
    }

    /// <summary>
    /// Records each gesture callback so that tests can read which gestures the base control
    /// detected.
    /// </summary>
    class Touch : AlvaraBaseControl
    {
        public List<string> got = new List<string>();

        public override void Touch_Click(BaseEventData eventData) => got.Add("click");

        /// <summary>
        /// x and y are rounded to three places; z is printed as is.
        /// </summary>
        public override void Touch_Drag3D(Vector3 pDelta) => got.Add("drag " + Math.Round(pDelta.x, 3) + "," + Math.Round(pDelta.y, 3) + "," + pDelta.z);

        public override void Touch_LongTouch() => got.Add("long");
    }

    static PointerEventData At(float x, float y) => new PointerEventData { position = new Vector2(x, y) };

    /// <summary>
    /// Each row gives the dpi, the distance the pointer moves on both axes between down and up, and
    /// whether a click is expected.
    /// </summary>
    [Theory]
    [InlineData(161f, 4f, true)]
    [InlineData(160f, 3f, false)]
    public void BaseControlClickToleranceIsTwoPixelsPer160Dpi(float dpi, float moved, bool click)
    {
        Start();
        Screen.dpi = dpi;
        Touch touch = new GameObject("touch").AddComponent<Touch>();
        touch.Touch_Down_Bind(At(100, 100));
        touch.Touch_Up_Bind(At(100 + moved, 100 - moved));
        Assert.Equal(click ? new[] { "click" } : new string[0], touch.got);
    }

    [Fact]
    public void BaseControlDragsInWorldUnitsAndLongPressesAfter04Seconds()
    {
        Start();
        Touch touch = new GameObject("touch").AddComponent<Touch>();
        touch.Touch_Down_Bind(At(100, 100));
        // Screen deltas (50,200) and then (100,0) arrive as (0.5,2) and (1,0), so 100 pixels make
        // one world unit here.
        touch.Touch_Drag_Bind(At(150, 300));
        touch.Touch_Drag_Bind(At(250, 300));
        touch.Touch_Up_Bind(At(250, 300));
        Assert.Equal(new[] { "drag 0.5,2,0", "drag 1,0,0" }, touch.got);
        Assert.True(touch.hasDrag);
        touch.got.Clear();

        // Nothing fires at 0.35 s; by 0.45 s at least two long reports arrive. Releasing
        // afterwards adds exactly one click.
        touch.Touch_Down_Bind(At(100, 100));
        Engine.Run(0.35f);
        Assert.Empty(touch.got);
        Engine.Run(0.1f);
        Assert.True(touch.got.Count >= 2 && touch.got.All(g => g == "long"));
        int longs = touch.got.Count;
        touch.Touch_Up_Bind(At(100, 100));
        Engine.Run(0.5f);
        Assert.Equal(longs + 1, touch.got.Count);
        Assert.Equal("click", touch.got.Last());
    }

    [Fact]
    public void AudioPlayerPlaysOneClipAtATimeAndFollowsTheMusicSwitchAndSpeaking()
    {
        Start();
        GameObject go = new GameObject("audio");
        go.SetActive(false);
        // The object is inactive while the component is added, so the player field is set before
        // the component starts up on activation.
        AlvaraAudioPlayer player = go.AddComponent<AlvaraAudioPlayer>();
        AudioSource source = player.player = go.AddComponent<AudioSource>();
        go.SetActive(true);
        AudioClip a = new AudioClip { length = 5f }, b = new AudioClip { length = 5f };
        player.playSound(a);
        Engine.Run(1f);
        // The second clip replaces the first one second into its five seconds.
        player.playSound(b);
        Assert.True(source.clip == b && source.isPlaying && !source.mute);

        List<bool> muted = new List<bool>();
        // Each pair is (musicSwitcher, rtmpSpeaking). Music off mutes, music on plays, and
        // speaking mutes again.
        foreach (bool[] setting in new[] { new[] { false, false }, new[] { true, false }, new[] { true, true } })
        {
            user.musicSwitcher = setting[0];
            user.rtmpSpeaking = setting[1];
            Engine.Step(HostApp.FrameTime);
            muted.Add(source.mute);
        }
        Assert.Equal(new[] { true, false, true }, muted);
    }
}
