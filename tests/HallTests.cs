/*
 * Tests the Hall scene end to end. Each test starts a GameServer over its own copy of the JSON
 * reply files and points NetManager at it. It then loads the scene and acts through button clicks,
 * list drags and typed input, and checks the requests in the server's log along with the resulting
 * UI and user data. xUnit builds a new instance per test, so the constructor resets the engine and
 * NetManager's static settings each time, and Dispose restores the URL and port and deletes the
 * copied folder. Reply and Write rewrite reply files mid-test, and Engine.Run advances time so
 * that delayed loads and timers fire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GameServerStub;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The hall, competitions and achievements through the Hall scene the host builds, against the server stand-in
// (tests/data/hall copied to a temp folder; a test rewrites the files whose replies it needs otherwise).
public class HallTests : IDisposable
{
    /// <summary>
    /// Rooms, Comp, Races and Achievements are hierarchy paths handed to HostApp.Find. Me is the
    /// query the hall sends for user 1001 in game 14, so a full request line reads like
    /// "room/getRoomList userid=1001&amp;gameid=14&amp;page=1".
    /// </summary>
    const string Rooms = "Canvas/Hall/ScrollView", Comp = "Canvas/Competition/", Races = Comp + "Loop Vertical Scroll Rect",
        Achievements = "Canvas/Achievement/ImageBg/Loop Vertical Scroll Rect", Me = "userid=1001&gameid=14";
    /// <summary>
    /// A GUID-named temp folder per instance, so a reply file one test rewrites is not seen by
    /// another run.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "halltests-" + Guid.NewGuid().ToString("N"));
    readonly GameServer server;
    /// <summary>
    /// Field initialisers run before the constructor body, so these capture the static URL and port
    /// before the constructor overwrites them, and Dispose can put them back.
    /// </summary>
    readonly string webServerUrl = NetManager.webServerUrl;
    readonly int roomServerPort = NetManager.roomServerPort;
    /// <summary>
    /// The same object is assigned to NetManager's userData, so tests set and read the player's
    /// state through this field.
    /// </summary>
    UserData user;

    public HallTests()
    {
        // Copies every .json under the data folder and keeps its subfolders, so the reply for
        // "room/getRoomList" lands at dir/room/getRoomList.json, the path Write builds.
        foreach (string file in Directory.GetFiles(DataDir(), "*.json", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(DataDir(), file));
            // File.Copy does not create missing folders, so each nested target folder is made
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        server = new GameServer(dir);
        // Started with port arguments of 0; the addresses actually used are read back from BaseUrl
        // and RoomPort on the next lines.
        server.Start(0, 0);
        NetManager.webServerUrl = server.BaseUrl;
        NetManager.roomServerPort = server.RoomPort;
        NetManager net = NetManager.Instance();
        net.userData = user = new UserData { userid = 1001, nickname = "玩家1001" };
        net.systemConfigData = new SystemConfigData();
        // Clears the three start-route flags so the hall opens in its plain mode; HallStartRoutes
        // turns them on one at a time.
        net.joinRoomMode = net.jumpMode = net.enterRecordMode = false;
        Engine.Reset();
        // Clearing registrations before Scenes.Register drops scenes a test added for itself, such
        // as the Login scene in the logout test.
        Engine.ClearRegistrations();
        Scenes.Register();
    }

    public void Dispose()
    {
        // Drops NetManager's clients before the server stops, then restores the statics captured
        // at construction.
        NetManager.Instance().ResetAllClient();
        NetManager.webServerUrl = webServerUrl;
        NetManager.roomServerPort = roomServerPort;
        server.Stop();
        // Recursive delete, so reply files a test rewrote or added go too.
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// CallerFilePath is filled in at compile time with this source file's path, so the data folder
    /// is found next to the test source whatever the working directory is.
    /// </summary>
    static string DataDir([CallerFilePath] string self = "") => Path.Combine(Path.GetDirectoryName(self), "data", "hall");

    /// <summary>
    /// The path is given without extension, e.g. "room/joinRoom" becomes dir/room/joinRoom.json,
    /// and the whole file is replaced; used directly for failure replies that have no data.
    /// </summary>
    void Write(string path, string json) => File.WriteAllText(Path.Combine(dir, path + ".json"), json);

    /// <summary>
    /// Wraps data in the success envelope: Reply("room/getRoomList", RoomList(2, 1, 18)) writes
    /// {"success":true,"error_message":"","data":{"totalPage":2,"roomList":[...]}}.
    /// </summary>
    void Reply(string path, string data) => Write(path, "{\"success\":true,\"error_message\":\"\",\"data\":" + data + "}");

    /// <summary>
    /// Contains compares whole log entries, so Sent needs the complete line with every query
    /// parameter, while Count only matches the start and so counts all pages or parameters of a
    /// request.
    /// </summary>
    bool Sent(string request) => server.Log.Contains("HTTP /" + request);

    int Count(string path) => server.Log.Count(l => l.StartsWith("HTTP /" + path));

    /// <summary>
    /// The half second lets the scene's start-up requests and their replies complete before a test
    /// looks at the UI.
    /// </summary>
    static void Open()
    {
        SceneManager.LoadScene("Hall");
        Engine.Run(0.5f);
    }

    static GameObject Go(string path) => HostApp.Find(path);

    static bool Shown(string path)
    {
        // A missing object counts as hidden, so this also works for dialogs that have been
        // destroyed, whereas Text would throw on them.
        GameObject go = Go(path);
        return go != null && go.activeInHierarchy;
    }

    static string Text(string path) => Go(path).GetComponent<Text>().text;

    // The message box (CommonFunc.ShowMessage) while it is shown.
    static string Message() => Shown("Canvas/toast(Clone)") ? Text("Canvas/toast(Clone)/Text") : null;

    // Presses a shown, enabled button, as the host's click does.
    static void Click(string path)
    {
        // Unlike ClickCell, this fails the test when the button is hidden or not interactable,
        // with the path as the failure message.
        Button button = Go(path).GetComponent<Button>();
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, path);
        button.onClick.Invoke();
        Engine.Run(0.2f);
    }

    /// <summary>
    /// The index is the child order under the list's Content object, which the tests treat as row
    /// order.
    /// </summary>
    static Transform Cell(string list, int i) => Go(list + "/Content").transform.GetChild(i);

    static string CellText(string list, int i, string child) => Cell(list, i).Find(child).GetComponent<Text>().text;

    static void ClickCell(string list, int i, string button = null)
    {
        Transform cell = Cell(list, i);
        (button == null ? cell : cell.Find(button)).GetComponent<Button>().onClick.Invoke();
        Engine.Run(0.2f);
    }

    // Drags the list and lets go: up (to see more) or down (pulled from the top).
    static void Drag(string list, bool up)
    {
        // Only the release position is set: y = 100 stands for dragging up and y = -100 for
        // pulling down.
        Go(list).GetComponent<DragScrollView>().OnEndDrag(new PointerEventData { position = new Vector2(0, up ? 100 : -100) });
        Engine.Run(0.2f);
    }

    static string RoomList(int totalPage, int first, int count)
    {
        // RoomList(2, 19, 5) gives rooms 19 to 23 titled "房间19" to "房间23" with totalPage 2.
        IEnumerable<string> rooms = Enumerable.Range(first, count).Select(i => "{\"roomid\":" + i + ",\"title\":\"房间" + i + "\"}");
        return "{\"totalPage\":" + totalPage + ",\"roomList\":[" + string.Join(",", rooms) + "]}";
    }

    /// <summary>
    /// totalCount is the item count the scroll rect reports, which can differ from the number of
    /// cell objects under Content.
    /// </summary>
    static int Total(string list) => Go(list).GetComponent<LoopVerticalScrollRect>().totalCount;

    static string Sprite(Transform t, string path) => t.Find(path).GetComponent<Image>().sprite.name;

    static bool Enabled(Transform t, string path) => t.Find(path).GetComponent<Button>().interactable;

    [Fact]
    public void RoomListLoadsOnOpenPagesOnDragUpAndSaysWhenThereAreNoMore()
    {
        // Page 1 holds 18 rooms with room ids 1 to 18.
        Reply("room/getRoomList", RoomList(2, 1, 18));
        Open();
        Assert.True(Sent("room/getRoomList " + Me + "&page=1"));
        Assert.Equal(18, Total(Rooms));
        Assert.Equal("房间1", CellText(Rooms, 0, "Title"));

        // 18 rooms fill page 1: the next drag asks for page 2, which the list appends.
        Reply("room/getRoomList", RoomList(2, 19, 5));
        Drag(Rooms, true);
        Assert.True(Sent("room/getRoomList " + Me + "&page=2"));
        Assert.Equal(23, Total(Rooms));
        // Page 2 is not full, so the next drag asks for it again; it replaces the rooms it had, no repeats.
        Reply("room/getRoomList", RoomList(2, 19, 6));
        Drag(Rooms, true);
        // Counts every request for page 2: the first drag plus this one.
        Assert.Equal(2, Count("room/getRoomList " + Me + "&page=2"));
        // 18 rooms from page 1 plus 6 from the second page-2 reply; the earlier 5 were replaced,
        // not added to.
        Assert.Equal(Enumerable.Range(1, 24), user.roomItemDataList.Select(r => r.roomid));

        // The server has no more pages: no further request, only the message.
        Reply("room/getRoomList", RoomList(1, 1, 0));
        Drag(Rooms, true);
        // The third page-2 request gets totalPage 1 and no rooms. After that the next drag sends
        // nothing, so the count stays at 3 and only the message appears.
        Assert.Equal(3, Count("room/getRoomList " + Me + "&page=2"));
        Drag(Rooms, true);
        Assert.Equal(3, Count("room/getRoomList " + Me + "&page=2"));
        Assert.Equal("没有更多房间了", Message());
        Assert.Equal(Enumerable.Range(1, 24), user.roomItemDataList.Select(r => r.roomid));
        Assert.Equal(24, Total(Rooms));

        // Dragging down refreshes from page 1.
        Reply("room/getRoomList", RoomList(1, 50, 2));
        Drag(Rooms, false);
        // The second page-1 request in this test; its reply replaces the whole list with rooms 50
        // and 51.
        Assert.Equal(2, Count("room/getRoomList " + Me + "&page=1"));
        Assert.Equal(new[] { 50, 51 }, user.roomItemDataList.Select(r => r.roomid));
        Assert.Equal(2, Total(Rooms));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CompetitionModeHallListsTheRaceRooms()
    {
        user.competitionMode = true;
        NetManager.Instance().joinRoomMode = true;
        Open();
        // Race rooms are requested from page 0, while the normal room list starts at page 1.
        Assert.True(Sent("race/getRaceRoomList " + Me + "&page=0"));
        Assert.Equal(0, Count("room/getRoomList"));
        Assert.Equal("卡坦岛月赛 A组", CellText(Rooms, 0, "Title"));
        Assert.False(NetManager.Instance().joinRoomMode);
        // Both drags refresh the race rooms.
        Drag(Rooms, true);
        Drag(Rooms, false);
        // Three requests: one on open and one per drag, in either direction.
        Assert.Equal(3, Count("race/getRaceRoomList"));
        Assert.Equal(0, Count("room/getRoomList"));
    }

    [Fact]
    public void TitleShowsTheGameAndTheAiButtonIsHiddenForGame13()
    {
        Open();
        Assert.Equal("GameTitle/titleCatanIsland", Sprite(Go("Canvas/Hall/Top").transform, "ImageBG/ImageTitle"));
        Assert.True(Shown("Canvas/Hall/RightSide/ButtonAIGame"));
        // Opening again after changing gameid reloads the scene, so the title and the AI button
        // are worked out anew for game 13.
        user.gameid = 13;
        Open();
        Assert.Equal("GameTitle/titleMintMonopoly", Sprite(Go("Canvas/Hall/Top").transform, "ImageBG/ImageTitle"));
        Assert.False(Shown("Canvas/Hall/RightSide/ButtonAIGame"));
    }

    [Fact]
    public void RulePageOpensTheUrlTheServerGaveOrSaysThereIsNone()
    {
        Open();
        // The rule information is fetched when the hall opens, before the button is pressed, with
        // boardGameId taken from game 14.
        Assert.True(Sent("encyclopaedia/GetBoardGameInner version=1.0.0&boardGameId=14"));
        Click("Canvas/Hall/Top/ButtonRule");
        Assert.False(Shown("Canvas/Hall"));
        Assert.Equal("http://127.0.0.1:8080/rules/catan.html", Text("Canvas/RuleIntroduce/Url"));
        Click("Canvas/RuleIntroduce/ButtonReturn");
        Assert.True(Shown("Canvas/Hall"));
        Assert.Null(Go("Canvas/RuleIntroduce"));

        // Another game has no rule page on the server: the failed reply's message, then the rule button says so.
        File.Delete(Path.Combine(dir, "encyclopaedia/GetBoardGameInner.json"));
        user.gameid = 1;
        Open();
        Assert.Equal("no data for /encyclopaedia/GetBoardGameInner", Message());
        Click("Canvas/Hall/Top/ButtonRule");
        Assert.Equal("未获取到链接，请退出重试", Message());
        Assert.Null(Go("Canvas/RuleIntroduce"));
    }

    [Fact]
    public void ShareIsNotSupportedTheTrumpetNeedsTheConfigAndAnUpdateIsShown()
    {
        // A non-empty updateInfo makes the hall show the update dialog on open.
        NetManager.Instance().systemConfigData.updateInfo = "新版本 1.1";
        Open();
        Assert.Equal("新版本 1.1", Text("Canvas/UpdateDlg(Clone)/Text"));
        Click("Canvas/UpdateDlg(Clone)/ButtonClose");
        Assert.Null(Go("Canvas/UpdateDlg(Clone)"));

        Click("Canvas/Hall/Top/ButtonShare");
        Assert.Equal("暂时不支持分享", Message());
        // Two more seconds of engine time hide the toast, so Message returns null.
        Engine.Run(2f);
        Assert.Null(Message());

        Click("Canvas/Hall/Top/ImageTrump");
        Assert.False(Shown("Canvas/NotificationDlg"));
        // A new SystemConfigData leaves isOpenGame false, so the first tap on the trumpet shows
        // nothing; once it is true the notification dialog opens.
        NetManager.Instance().systemConfigData.isOpenGame = true;
        Click("Canvas/Hall/Top/ImageTrump");
        Assert.True(Shown("Canvas/NotificationDlg"));
    }

    /// <summary>
    /// Checks the room title and the first seats.Length seat texts under PlayerInfoRoot, by seat
    /// index; seats beyond them are not checked.
    /// </summary>
    void AssertInRoom(string title, params string[] seats)
    {
        Assert.True(Shown("Canvas/Room"));
        Assert.False(Shown("Canvas/Hall") || Shown("Canvas/HallBottom"));
        Assert.Equal(title, Text("Canvas/Room/ImageTop/Title"));
        for (int i = 0; i < seats.Length; i++)
        {
            Assert.Equal(seats[i], Text("Canvas/Room/PlayerInfoRoot/" + i));
        }
    }

    [Fact]
    public void QuickJoinAndJoiningAnOpenRoomEnterTheRoom()
    {
        Open();
        Click("Canvas/Hall/RightSide/ButtonQuick");
        Assert.True(Sent("room/fastJoin " + Me));
        AssertInRoom("卡坦岛 101", "玩家1001", "玩家1002（离线）", "等待加入", "等待加入");
        Assert.Equal("麦克风：关", Text("Canvas/Room/Voice/Mic"));
        // The room connection log line may arrive after Engine.Run returns, so this polls in real
        // time for up to 5000 ms.
        Assert.True(System.Threading.SpinWait.SpinUntil(() => server.Log.Contains("ROOM 1 connected"), 5000));

        Click("Canvas/Room/ImageTop/ButtonReturn");
        Assert.True(Shown("Canvas/Hall") && Shown("Canvas/HallBottom"));
        // Leaving the room resets the current room id to 0.
        Assert.Equal(0, user.curRoomData.roomid);

        // Lets the returned hall settle, as Open does, before a room cell is clicked.
        Engine.Run(0.5f);
        ClickCell(Rooms, 0);
        Assert.True(Sent("room/joinRoom " + Me + "&roomid=101&password="));
        AssertInRoom("卡坦岛 101");

        // A refused join shows the server's message and stays in the hall.
        Click("Canvas/Room/ImageTop/ButtonReturn");
        // Write rather than Reply, since a refused join has success false and no data.
        Write("room/joinRoom", "{\"success\":false,\"error_message\":\"房间已满\"}");
        Engine.Run(0.5f);
        ClickCell(Rooms, 2);
        Assert.Equal("房间已满", Message());
        Assert.False(Shown("Canvas/Room"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PasswordRoomJoinsOnlyWithTheRightPassword()
    {
        const string Pwd = "Canvas/Hall/AskInputPwd";
        Open();
        ClickCell(Rooms, 1);
        Assert.True(Shown(Pwd));
        // HostApp's "type" command puts the given text into the input field at that path.
        HostApp.Execute("type " + Pwd + "/ImageBG/InputField 0000");
        Click(Pwd + "/ImageBG/ButtonOK");
        Assert.Equal("密码错误", Message());
        Assert.False(Shown(Pwd));
        // The wrong password is turned down without any joinRoom request reaching the server.
        Assert.Equal(0, Count("room/joinRoom"));

        ClickCell(Rooms, 1);
        // Opening the dialog again starts with an empty input field.
        Assert.Equal("", Text(Pwd + "/ImageBG/InputField/Text"));
        Click(Pwd + "/ImageBG/ButtonClose");
        Assert.False(Shown(Pwd));

        ClickCell(Rooms, 1);
        HostApp.Execute("type " + Pwd + "/ImageBG/InputField 1234");
        Click(Pwd + "/ImageBG/ButtonOK");
        Assert.True(Sent("room/joinRoom " + Me + "&roomid=102&password=1234"));
        Assert.True(Shown("Canvas/Room"));

        // The room went away while the password was asked for.
        Click("Canvas/Room/ImageTop/ButtonReturn");
        Engine.Run(0.5f);
        ClickCell(Rooms, 1);
        // While the password dialog is open, a pull refresh replaces the list with room 101 only,
        // so room 102 is no longer listed.
        Reply("room/getRoomList", RoomList(1, 101, 1));
        Drag(Rooms, false);
        HostApp.Execute("type " + Pwd + "/ImageBG/InputField 1234");
        Click(Pwd + "/ImageBG/ButtonOK");
        Assert.Equal("此房间已销毁，无法加入", Message());
        // Only the earlier successful join was sent; the vanished room is refused without a
        // request.
        Assert.Equal(1, Count("room/joinRoom"));
    }

    [Fact]
    public void HallStartRoutes()
    {
        NetManager net = NetManager.Instance();
        // Still playing: quick join takes the player back to the room.
        user.bIsPlaying = true;
        Open();
        Assert.True(Sent("room/fastJoin " + Me));
        AssertInRoom("卡坦岛 101");
        user.bIsPlaying = false;
        // Leaving between routes so that each following Open starts from the hall.
        net.RequestLeaveRoom();

        // Following another player: join the room given.
        net.jumpMode = true;
        // Jump mode joins with the id and password from curRoomData, as the logged request shows.
        user.curRoomData = new RoomData { roomid = 102, password = "1234" };
        Open();
        Assert.True(Sent("room/joinRoom " + Me + "&roomid=102&password=1234"));
        Assert.False(net.jumpMode);
        // The title comes from the joinRoom reply file, not from the room data set above.
        AssertInRoom("卡坦岛 101");
        net.RequestLeaveRoom();

        // Back from a record: the personal tab shows the record page.
        net.enterRecordMode = true;
        Open();
        Assert.False(net.enterRecordMode);
        Assert.True(Shown("Canvas/RecordInfo") && Shown("Canvas/HallBottom"));
        Assert.False(Shown("Canvas/Hall") || Shown("Canvas/Personal"));
        Assert.Equal(HallPageEnum.personal, Go("Canvas/HallBottom").GetComponent<HallBottomDlg>().ShowingPage);

        // From another hall: quick join.
        net.joinRoomMode = true;
        Open();
        Assert.False(net.joinRoomMode);
        // Two fast joins in total: one from the bIsPlaying route and one from this one.
        Assert.Equal(2, Count("room/fastJoin"));
        net.RequestLeaveRoom();

        // Still in a room (back from the game): enter it, without the players who went off line.
        user.curRoomData = new RoomData { roomid = 7, title = "房间7" };
        user.roomMemberDataList = new List<RoomMemberData> { new RoomMemberData { nickName = "甲", seatNum = 0 }, new RoomMemberData { nickName = "乙", seatNum = 1, offLine = true } };
        Open();
        AssertInRoom("房间7", "甲", "等待加入");
        // Neither count grows, so entering this room uses the local room data and sends no join.
        Assert.Equal(2, Count("room/fastJoin"));
        Assert.Equal(1, Count("room/joinRoom"));
    }

    [Fact]
    public void LogoutAsksThenClearsTheAccountAndTheUserDataAndLoadsLogin()
    {
        // A Login scene holding only a Canvas, so loading it after logout succeeds; the next
        // test's constructor clears this registration.
        Engine.RegisterScene("Login", () => Build.Node<Canvas>(null, "Canvas"));
        string account = Path.Combine(Application.persistentDataPath, "account.json");
        File.WriteAllText(account, "{\"userid\":1001}");
        // Cleared first so the assertion sees only the account this logout unsets.
        XLMiPush.UnsetAccounts.Clear();
        Open();
        Click("Canvas/Hall/Top/ButtonReturn");
        Assert.Equal("确定退出当前账号？", Text("Canvas/ConfirmDlg(Clone)/Text"));
        Click("Canvas/ConfirmDlg(Clone)/ButtonCancel");
        Assert.Null(Go("Canvas/ConfirmDlg(Clone)"));
        // Cancelling leaves the saved account file in place.
        Assert.True(File.Exists(account));

        Click("Canvas/Hall/Top/ButtonReturn");
        Click("Canvas/ConfirmDlg(Clone)/ButtonConfirm");
        Assert.False(File.Exists(account));
        Assert.Equal(new[] { "1001" }, XLMiPush.UnsetAccounts);
        // Logout resets the user id to -1 on the same UserData object.
        Assert.Equal(-1, user.userid);
        Assert.Equal("Login", Engine.ActiveScene);
    }

    [Fact]
    public void QuitAsksThenReportsInactiveAndQuits()
    {
        Open();
        Click("Canvas/Hall/Top/ButtonQuit");
        Assert.Equal("确定退出应用？", Text("Canvas/ConfirmDlg(Clone)/Text"));
        // Nothing quits until the confirm button is pressed.
        Assert.False(Engine.QuitRequested);
        Click("Canvas/ConfirmDlg(Clone)/ButtonConfirm");
        Assert.True(Engine.QuitRequested);
        // Quitting also reports the user inactive with active=0.
        Assert.True(Sent("user/changeActive userid=1001&active=0"));
    }

    void OpenCompetition()
    {
        Open();
        Click("Canvas/Hall/RightSide/ButtonCompetition");
        // Click already ran 0.2 s; the extra 0.2 s passes the quarter-second delay, so the race
        // list request and its reply have happened.
        Engine.Run(0.2f);
    }

    [Fact]
    public void RaceListLoadsAQuarterSecondAfterOpeningAndOnPull()
    {
        Open();
        Click("Canvas/Hall/RightSide/ButtonCompetition");
        Assert.True(Shown("Canvas/Competition"));
        Assert.False(Shown("Canvas/Hall") || Shown("Canvas/HallBottom") || Shown("Canvas/Background"));
        // After the click's 0.2 s the race list has not been asked for yet.
        Assert.Equal(0, Count("race/getRaceList"));
        // Another 0.1 s brings the total to 0.3 s, past the quarter-second delay.
        Engine.Run(0.1f);
        Assert.True(Sent("race/getRaceList userid=1001"));
        Assert.Equal(3, Go(Races + "/Content").transform.childCount);
        Assert.Equal("卡坦岛周赛", CellText(Races, 0, "Title"));
        Drag(Races, false);
        Drag(Races, true);
        Assert.Equal(3, Count("race/getRaceList"));
    }

    /// <summary>
    /// Builds one race entry. mine sets racePlayer.userid to 1001 or 0, reward adds a
    /// rewardPlayerList entry for user 1001, and stepid becomes currentstepid. The step list only
    /// ever holds step 1, so stepid 9 names a step that is not in it.
    /// </summary>
    static string Race(int raceid, int stepType, long endTime, bool mine, int isrise, bool reward, int stepid = 1) =>
        "{\"raceInfo\":{\"raceid\":" + raceid + ",\"gameid\":14,\"title\":\"赛" + raceid + "\",\"createtime\":0,\"currentstepid\":" + stepid
            + "},\"raceStepList\":[{\"stepid\":1,\"title\":\"第一轮\",\"endtime\":" + endTime + ",\"steptype\":" + stepType + "}]"
            + ",\"racePlayer\":{\"userid\":" + (mine ? 1001 : 0) + ",\"groupname\":\"A组\",\"status\":\"比赛中\",\"isrise\":" + isrise + "}"
            + ",\"rewardPlayerList\":[" + (reward ? "{\"raceid\":" + raceid + ",\"rewardid\":1,\"userid\":1001}" : "") + "]}";

    [Fact]
    public void RaceCellsShowStageTimeLeftMyStatusAndTheRightButton()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // later is now plus 2 days 3 h 4 min 30 s: ((2 × 24 + 3) × 60 + 4) × 60 + 30 = 183,870 s.
        // The cell shows only days, hours and minutes, and the 30 s keeps the minutes at 4 while
        // the test runs.
        long later = now + (((2 * 24 + 3) * 60 + 4) * 60 + 30) * 1000L;
        Reply("race/getRaceList", "[" + string.Join(",", Race(1, 0, later, false, 0, false), Race(2, 1, later, true, 0, false),
            Race(3, 1, later, true, 1, false), Race(4, 2, now - 1000, true, 1, true), Race(5, 2, now - 1000, false, 0, false),
            Race(6, 0, later, false, 0, false, 9)) + "]");
        OpenCompetition();
        // By race, as built above: 1 is open and not mine, so sign up; 2 is running, mine and
        // isrise 0, so start; 3 is running and mine with isrise 1, so watch; 4 is over with a
        // reward, so claim; 5 is over and not mine, so ended and disabled; 6 is on an unknown
        // step, so sign-up text but disabled.
        string[] actions = { "报名参赛", "开始比赛", "赛场观战", "领取奖励", "比赛已结束", "报名参赛" };
        bool[] enabled = { true, true, true, true, false, false };
        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(actions[i], CellText(Races, i, "BtnAction/Text"));
            Assert.Equal(enabled[i], Enabled(Cell(Races, i), "BtnAction"));
            // Only the two running races the player is in, 2 and 3, show the schedule button.
            Assert.Equal(i == 1 || i == 2, Cell(Races, i).Find("BtnSchedule").gameObject.activeSelf);
        }
        Assert.Equal("比赛进度：第一轮", CellText(Races, 0, "Process"));
        Assert.Equal("本轮剩余时间：2天3小时4分", CellText(Races, 0, "StopTime"));
        Assert.Equal("我的状态：未参赛", CellText(Races, 0, "MyStatus"));
        Assert.Equal("我的分组：未分组", CellText(Races, 0, "MyRow"));
        Assert.Equal("我的状态：比赛中", CellText(Races, 1, "MyStatus"));
        Assert.Equal("我的分组：A组", CellText(Races, 1, "MyRow"));
        Assert.Equal("本轮时间已截止", CellText(Races, 3, "StopTime"));
        // The current step is not in the list: still preparing, not begun.
        Assert.Equal("比赛进度：赛事准备中", CellText(Races, 5, "Process"));
        Assert.Equal("本轮时间还未开始", CellText(Races, 5, "StopTime"));
        Assert.Equal("GameIcons/14", Sprite(Cell(Races, 0), "GameIcon"));

        // The time left is written again every 10 s.
        Cell(Races, 0).Find("StopTime").GetComponent<Text>().text = "";
        // After 9.5 s the blanked text is still empty, so no update has run yet.
        Engine.Run(9.5f);
        Assert.Equal("", CellText(Races, 0, "StopTime"));
        Engine.Run(0.6f);
        // StartsWith, since the minutes may have ticked down by then.
        Assert.StartsWith("本轮剩余时间：2天3小时", CellText(Races, 0, "StopTime"));

        // Refilled cells are reused from the last: the disabled one of race 6 now shows race 2, which can start.
        Reply("race/getRaceList", "[" + Race(2, 1, later, true, 0, false) + "]");
        Drag(Races, false);
        Assert.Equal("开始比赛", CellText(Races, 0, "BtnAction/Text"));
        Assert.True(Enabled(Cell(Races, 0), "BtnAction"));
    }

    [Fact]
    public void SignUpAsksWithTheStoneGoldOrFreeTextAndSendsThatCurrency()
    {
        // Each cost is spliced into raceInfo right after currentstepid; the three races cost
        // stones and gold, gold only, and nothing.
        Reply("race/getRaceList", "[" + string.Join(",", new[] { "\"signcoststone\":10,\"signcostgold\":50", "\"signcostgold\":50", "\"signcoststone\":0" }
            .Select((cost, i) => Race(i + 1, 0, 4102444800000, false, 0, false).Replace("\"currentstepid\":1", "\"currentstepid\":1," + cost))) + "]");
        OpenCompetition();
        string[] texts = { "需要花费10钻石，确定报名？", "需要花费50金币，确定报名？", "不需要花费任何钻石、金币，确定报名？" };
        for (int i = 0; i < 3; i++)
        {
            ClickCell(Races, i, "BtnAction");
            Assert.Equal(texts[i], Text(Comp + "AskSignUp/TextContent"));
            Click(Comp + "AskSignUp/ButtonConfirm");
            Assert.False(Shown(Comp + "AskSignUp"));
            // The currency type is 2 - i: stones send 2, gold only sends 1, a free race sends 0.
            Assert.True(Sent("race/signUpRace userid=1001&raceid=" + (i + 1) + "&currencytype=" + (2 - i)));
            if (i == 0)
            {
                // The reply brings race 1 back signed up (the sample data's race 1).
                Assert.Equal("报名成功", Message());
                Assert.Equal("我的状态：已报名", CellText(Races, 0, "MyStatus"));
            }
        }
        ClickCell(Races, 0, "BtnAction");
        Click(Comp + "AskSignUp/ButtonCancel");
        Assert.False(Shown(Comp + "AskSignUp"));
        // Cancel sends nothing, so the count stays at the three confirmed sign-ups.
        Assert.Equal(3, Count("race/signUpRace"));
    }

    [Fact]
    public void RaceDetailScheduleRewardAndReturnOrder()
    {
        OpenCompetition();
        ClickCell(Races, 0, "BtnDetail");
        Assert.Equal("卡坦岛周赛", Text(Comp + "Detail Scroll View/Title"));
        // The detail text has one line per item: the fee first, then the steps, with only the
        // current step marked.
        string[] detail = Text(Comp + "Detail Scroll View/Text").Split('\n');
        Assert.Equal("报名费：10钻石", detail[0]);
        Assert.StartsWith("报名  截止 ", detail[1]);
        Assert.EndsWith("（当前）", detail[1]);
        Assert.DoesNotContain("（当前）", detail[2]);

        ClickCell(Races, 1, "BtnSchedule");
        Assert.True(Sent("race/getRaceGroup userid=1001&raceid=2"));
        Assert.Equal("玩家1001  1胜0负  共3场，2胜晋级\n玩家1003  0胜1负  共3场，2胜晋级", Text(Comp + "Schedule/Text"));

        ClickCell(Races, 2, "BtnAction");
        // The rewardid 7 in the request comes from the reply data for race 3.
        Assert.True(Sent("race/getRaceReward userid=1001&raceid=3&rewardid=7"));
        Assert.Equal("领取成功", Message());
        // After a successful claim the action button is disabled.
        Assert.False(Enabled(Cell(Races, 2), "BtnAction"));

        // Return closes the detail, then the schedule, then goes back to the hall.
        Click(Comp + "ImageTitleBg/ButtonReturn");
        Assert.False(Shown(Comp + "Detail Scroll View"));
        Assert.True(Shown(Comp + "Schedule"));
        Click(Comp + "ImageTitleBg/ButtonReturn");
        Assert.False(Shown(Comp + "Schedule"));
        Assert.True(Shown("Canvas/Competition"));
        // Set so the last return can be seen to clear it.
        user.competitionMode = true;
        Click(Comp + "ImageTitleBg/ButtonReturn");
        Assert.False(user.competitionMode);
        // Going back to the hall also empties the stored race list.
        Assert.Empty(user.competitionInfoList);
        Assert.True(Shown("Canvas/Hall") && !Shown("Canvas/Competition"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StartEntersTheRaceRoomAndWatchGoesBackToTheHallInCompetitionMode()
    {
        OpenCompetition();
        ClickCell(Races, 1, "BtnAction");
        Assert.True(Sent("race/startRace userid=1001&raceid=2"));
        Engine.Run(0.5f);
        Assert.True(user.competitionMode);
        // Starting a race records the race's game id as the competition game.
        Assert.Equal(14, user.competitionGameID);
        AssertInRoom("卡坦岛月赛 A组", "玩家1001", "玩家1003");
        NetManager.Instance().RequestLeaveRoom();
        user.competitionMode = false;

        // Race 2 without me: watch.
        Reply("race/getRaceList", "[" + Race(2, 1, 4102444800000, false, 0, false).Replace("\"gameid\":14", "\"gameid\":13") + "]");
        OpenCompetition();
        ClickCell(Races, 0, "BtnAction");
        Engine.Run(0.5f);
        Assert.True(user.competitionMode);
        Assert.Equal(13, user.gameid);
        Assert.True(Shown("Canvas/Hall") && !Shown("Canvas/Competition"));
        // Watching switches user.gameid to the race's game, and the hall asks for that game's race
        // rooms from page 0.
        Assert.True(Sent("race/getRaceRoomList userid=1001&gameid=13&page=0"));
    }

    /// <summary>
    /// Builds one achievement with series id + 100; reward is spliced in raw as one or more fields.
    /// </summary>
    static string Achievement(int id, string reward, int asknum, int nownum, bool finished) =>
        "{\"achievementid\":" + id + ",\"series\":" + (id + 100) + "," + reward + ",\"asknum\":" + asknum + ",\"nownum\":" + nownum
            + ",\"isfinished\":" + (finished ? "true" : "false") + "}";

    [Fact]
    public void AchievementsListClaimsAndReturn()
    {
        Open();
        Click("Canvas/HallBottom/ButtonAchievement");
        Assert.False(Shown("Canvas/Hall") || Shown("Canvas/HallBottom"));
        Assert.True(Sent("achievement/getAllUserAchievement userid=1001"));
        // Finished over total, wrapped in color markup.
        Assert.Equal("达成的成就：<color=#00FF2AFF>2/3</color>", Text("Canvas/Achievement/Top/Total"));
        Assert.Equal(new[] { "初出茅庐", "常胜将军", "岛主" }, Enumerable.Range(0, 3).Select(i => CellText(Achievements, i, "Name")));
        Assert.Equal(new[] { "Achievement/undraw", "Achievement/undone", "Achievement/drawn" },
            Enumerable.Range(0, 3).Select(i => Sprite(Cell(Achievements, i), "BtnGet/Image")));

        ClickCell(Achievements, 1, "BtnGet");
        Assert.Equal("请完成后再来领取", Message());
        ClickCell(Achievements, 2, "BtnGet");
        // An already claimed achievement sends no request.
        Assert.Equal(0, Count("achievement/activeAchievement"));
        ClickCell(Achievements, 0, "BtnGet");
        // achievementid 11 comes from the reply data for the first row.
        Assert.True(Sent("achievement/activeAchievement userid=1001&achievementid=11"));
        Assert.Equal("领取成功", Message());
        Assert.Equal("Achievement/drawn", Sprite(Cell(Achievements, 0), "BtnGet/Image"));

        Click("Canvas/Achievement/Top/ButtonReturn");
        Assert.True(Shown("Canvas/Hall") && Shown("Canvas/HallBottom"));
        Assert.False(Shown("Canvas/Achievement"));
    }

    [Fact]
    public void AchievementRewardIsTheFirstKindSetAndTheBarGrowsWithProgress()
    {
        Reply("achievement/getAllUserAchievement", "[" + string.Join(",", Achievement(1, "\"gold\":5,\"stone\":3", 4, 1, false),
            Achievement(2, "\"stone\":3,\"meili\":2", 0, 0, false), Achievement(3, "\"meili\":2", 2, 5, true),
            Achievement(4, "\"honor\":\"勋章\"", 2, 1, false)) + "]");
        Open();
        Click("Canvas/HallBottom/ButtonAchievement");
        Assert.Equal("达成的成就：<color=#00FF2AFF>1/4</color>", Text("Canvas/Achievement/Top/Total"));
        // The icon and reward text come from the first reward field set, in the order gold, stone,
        // meili, honor; achievement 2 has stone and meili, so it shows the stone (diamond) icon
        // with 3.
        string[] icons = { "gold", "diamond", "meili", "honor" }, rewards = { "5", "3", "2", "勋章" };
        // The widths fit 50 + 246 × nownum/asknum capped at 1: 1/4 gives 111.5, 0/0 gives 50, 5/2
        // caps at 296, and 1/2 gives 173.
        float[] widths = { 111.5f, 50f, 296f, 173f };
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal("Achievement/" + icons[i], Sprite(Cell(Achievements, i), "Icon"));
            Assert.Equal(rewards[i], CellText(Achievements, i, "Reward"));
            // Compared to 3 decimal places.
            Assert.Equal(widths[i], ((RectTransform)Cell(Achievements, i).Find("ProgressBar")).sizeDelta.x, 3);
        }
        // The progress text is not capped, even though the bar is.
        Assert.Equal("5/2", CellText(Achievements, 2, "Progress"));
    }
}
