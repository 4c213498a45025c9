using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CatanIsland;
using GameServerStub;
using gcloud_voice;
using LitJson;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// CatanIsland online, as a spectator, after a reconnect, as a replay and as the tutorial; the test is
// the room server, as the relay's second client.
public class CatanOnlineTests : IDisposable
{
    /// <summary>
    /// User id of seat 0 in Members (1001 + 0), so Me sits at seat 0 in every room built here; 1009
    /// in the spectator test lies outside 1001..1003 and so gets no seat.
    /// </summary>
    const int Me = 1001;
    // The tutorial's map: hex resources and dice numbers, hex 9 the desert.
    static readonly int[] Res = { 1, 4, 3, 5, 2, 5, 1, 4, 3, 0, 4, 5, 1, 4, 2, 3, 2, 3, 1 };
    /// <summary>
    /// Aligned with Res by hex index, with 0 at the desert (index 9); for example the 8 on hex 16
    /// is the number the second replay test rolls.
    /// </summary>
    static readonly int[] Nums = { 5, 10, 8, 2, 9, 11, 4, 6, 4, 0, 3, 11, 3, 5, 6, 12, 8, 10, 9 };

    GameServer server;
    TcpClient tester;
    StreamReader fromClient;
    /// <summary>
    /// Last timestamp Server used; a call without its own timestamp takes ++stamp, so default
    /// messages carry 1001, 1002 and so on in send order.
    /// </summary>
    long stamp = 1000;
    /// <summary>
    /// Captured at construction so Dispose can restore the statics Connect overwrites; xUnit builds
    /// a fresh instance per test, which would otherwise capture the previous test's server URL and
    /// port.
    /// </summary>
    readonly string webServerUrl = NetManager.webServerUrl;
    readonly int roomServerPort = NetManager.roomServerPort;

    public void Dispose()
    {
        NetManager.Instance().ResetAllClient();
        NetManager.webServerUrl = webServerUrl;
        NetManager.roomServerPort = roomServerPort;
        // Null-conditional because the tutorial test never calls Connect, leaving tester and
        // server null.
        tester?.Close();
        server?.Stop();
    }

    // The host's scenes, the user, the server stand-in (web from dataDir), the tester on its relay.
    void Connect(int me, string dataDir)
    {
        // Engine state and scene registrations are cleared before Scenes.Register adds the host's
        // scenes again, so each test starts from a fresh registration.
        Engine.Reset();
        Engine.ClearRegistrations();
        Scenes.Register();
        GCloudVoice.Reset();
        new GameObject("GVoiceController").AddComponent<GVoiceController>();
        NetManager net = NetManager.Instance();
        net.ResetAllClient();
        // Only the user id is set here; whether this user gets a seat depends on the member list
        // given afterwards.
        net.userData = new UserData { userid = me };
        net.systemConfigData.isOpenGame = true;
        server = new GameServer(dataDir);
        // The client is pointed at the RoomPort and BaseUrl that the started server reports rather
        // than at fixed ports.
        server.Start(0, 0);
        NetManager.roomServerPort = server.RoomPort;
        NetManager.webServerUrl = server.BaseUrl;
        tester = new TcpClient("127.0.0.1", server.RoomPort);
        // With a 5 s read timeout, Client fails with an IOException instead of blocking forever
        // when the client sends nothing.
        tester.GetStream().ReadTimeout = 5000;
        fromClient = new StreamReader(tester.GetStream());
        // Blocks up to 5 s for the server's log entry for this connection; if it never appears the
        // assertion fails.
        Assert.True(SpinWait.SpinUntil(() => server.Log.Contains("ROOM 1 connected"), 5000));
    }

    // `me` in room 7 with `players` members (users 1001.. at seats 0..), connected as a join does.
    void EnterRoom(int me, int players)
    {
        // The temp folder serves as web data directory, since room tests need no web answers.
        Connect(me, Path.GetTempPath());
        NetManager.Instance().userData.curRoomData.roomid = 7;
        // Seats users 1001.. at seats 0..; with players 0 the list is empty, as in the replay
        // tests.
        NetManager.Instance().userData.roomMemberDataList = Members(players);
        NetManager.Instance().ConnectRoom();
        // ConnectRoom's first line on the relay is a 101 with this user and room 7; reading it
        // here keeps later Client calls aligned with the next message.
        Assert.Equal(new[] { me, 7 }, Ints(Client(101), "userid", "roomid"));
    }

    // A server message as the room server sends it, once NetManager has it; then `run` seconds pass.
    string Server(int code, object body, float run = 0.5f, long timestamp = 0)
    {
        // A timestamp above 0 is sent as given, otherwise ++stamp; a body that is not already a
        // string is serialized first, so the line nests JSON inside a JSON string.
        Dictionary<string, object> m = new Dictionary<string, object>
        {
            { "code", code }, { "fromserver", true }, { "timestamp", timestamp > 0 ? timestamp : ++stamp }, { "body", body as string ?? JsonMapper.ToJson(body) },
        };
        string line = JsonMapper.ToJson(m);
        // One message per line, ended by a newline.
        tester.GetStream().Write(Encoding.UTF8.GetBytes(line + "\n"));
        List<string> recv = NetManager.Instance().netRecvMsg.recvMsgList;
        // The receive list is filled on another thread, hence the lock; waiting for the exact text
        // proves arrival even when the game then drops the message, as with an older timestamp.
        Assert.True(SpinWait.SpinUntil(() => { lock (recv) return recv.Contains(line); }, 5000));
        // Frames run only after arrival, so the game has run seconds to handle the message; with 0
        // the caller advances frames itself.
        Run(run);
        // The exact line is returned so the replay tests can write it into their record.
        return line;
    }

    // The next message the client sent through the relay: its code checked, its body returned.
    JsonData Client(int code)
    {
        // The outer line holds code and a body string, and that body is parsed a second time as
        // JSON.
        JsonData m = JsonMapper.ToObject(fromClient.ReadLine());
        Assert.Equal(code, (int)m["code"]);
        return JsonMapper.ToObject((string)m["body"]);
    }

    /// <summary>
    /// For example Members(3) gives users 1001, 1002 and 1003, named p1001 to p1003, at seats 0, 1
    /// and 2.
    /// </summary>
    static List<RoomMemberData> Members(int n) =>
        Enumerable.Range(0, n).Select(i => new RoomMemberData { userid = 1001 + i, nickName = "p" + (1001 + i), seatNum = i }).ToList();

    /// <summary>
    /// Casts each key's value to int, in the order the keys are given.
    /// </summary>
    static int[] Ints(JsonData d, params string[] keys) => keys.Select(k => (int)d[k]).ToArray();

    /// <summary>
    /// A 202 body: the action type the next seat must take, that seat, and a fixed leftTime of 30.
    /// </summary>
    static Dictionary<string, object> Turn(int actionType, int seat) =>
        new Dictionary<string, object> { { "actionType", actionType }, { "nextSeatNum", seat }, { "leftTime", 30 } };

    static List<int> L(params int[] v) => new List<int>(v);

    /// <summary>
    /// playerId follows Members' numbering (1001 + seat); omitted arrays become empty lists, so the
    /// body carries empty arrays instead of nulls.
    /// </summary>
    static PlayerActionBean Act(int seat, int type, int position = 0, int[] res = null, int[] castoff = null, int[] dices = null) =>
        new PlayerActionBean { playerId = 1001 + seat, seatNum = seat, actionType = type, position = position, resource = L(res ?? new int[0]), castoff = L(castoff ?? new int[0]), dices = L(dices ?? new int[0]) };

    /// <summary>
    /// All 19 hexes, each with the resource and dice number found at the same index of Res and
    /// Nums.
    /// </summary>
    static MapBean Map() =>
        new MapBean { resourceAndIndex = Enumerable.Range(0, 19).Select(i => new PiceBean { hexagonIndex = i, hexagonResource = Res[i], diceResourceNum = Nums[i] }).ToList() };

    // A mid-game snapshot for `forUser`: the tutorial's board, seats 0..2 users 1001..1003.
    static RecoverBean Snapshot(int forUser, int actionType, int seat) => new RecoverBean
    {
        playerId = forUser, currentSeatNum = seat, actionType = actionType, leftTime = 30, robberStay = 9, cardsNum = 20,
        longestRoadSeatNum = 0, mostRiderSeatNum = -1, hexagonInfo = Map().resourceAndIndex, playerTableInfos = new List<PlayerBean>
        {
            Seat(0, L(24, 34, 50, 56, 57), L(1, 1, 3, 3, 4, 4, 5, 5, 5, 5), L(39), L(16, 40)),
            Seat(1, L(14, 15, 21, 30), L(1, 1, 3, 3, 5, 5), null, L(13, 14, 25)),
            Seat(2, L(11, 65, 71), L(1, 1, 3, 5), L(12, 46), L(53)),
        },
    };

    /// <summary>
    /// One seat of Snapshot: score 5, roadLength equal to the road count, useKnight equal to the
    /// seat (0, 1, 2 knights), one card of type 2. Snapshot's seats hold 10, 6 and 4 resource cards
    /// and 1, 0 and 2 villages (seat 1 passes null), which the reconnect test reads back;
    /// longestRoadSeatNum 0 gives seat 0 the road flag.
    /// </summary>
    static PlayerBean Seat(int seat, List<int> roads, List<int> res, List<int> villages, List<int> cities) => new PlayerBean
    {
        playerId = 1001 + seat, seatNum = seat, score = 5, roadLength = roads.Count, useKnight = seat, road = roads,
        resource = res, village = villages, cities = cities, cards = new List<CardBean> { new CardBean { cardType = 2 } },
    };

    /// <summary>
    /// Null until a scene holding GameControl is loaded, which StartGame waits for.
    /// </summary>
    static GameControl Game() => UnityEngine.Object.FindObjectOfType<GameControl>();

    /// <summary>
    /// Runs frames of HostApp.FrameTime until the condition holds, failing if 8 s of game time pass
    /// first.
    /// </summary>
    static void Until(Func<bool> condition) => Assert.True(Engine.RunUntil(condition, 8f, HostApp.FrameTime));

    static void Run(float seconds) => Engine.Run(seconds, HostApp.FrameTime);

    /// <summary>
    /// The click must produce an empty reply; any other text fails the test and appears in the
    /// assertion message.
    /// </summary>
    static void Click(string path) => Assert.Equal("", HostApp.Execute("click " + path));

    /// <summary>
    /// A path that does not resolve gives false rather than an exception.
    /// </summary>
    static bool Shown(string path) => HostApp.Find(path)?.activeInHierarchy == true;

    static string Text(string path) => HostApp.Find(path).GetComponent<Text>().text;

    /// <summary>
    /// Empty while the toast is hidden, so a closed prompt compares equal to an empty string.
    /// </summary>
    static string Toast() => Shown("Canvas/ToastInfo") ? Text("Canvas/ToastInfo/Text") : "";

    /// <summary>
    /// The text of the cloned toast message; the lookup throws when no such clone exists.
    /// </summary>
    static string Message() => Text("Canvas/toast(Clone)/Text");

    /// <summary>
    /// UI images are read first; an object without an Image falls back to its SpriteRenderer.
    /// </summary>
    static string Sprite(Component c) => c.GetComponent<Image>()?.sprite.name ?? c.GetComponent<SpriteRenderer>().sprite.name;

    static string[] Pieces(params string[] paths) => paths.Select(p => Piece("Board/" + p)).ToArray();

    // The indexes of the highlighted pieces of a tag layer (PiceTags, BuildTags, RoadTags).
    static List<int> Tags(string layer)
    {
        Transform t = HostApp.Find("Board/" + layer).transform;
        // The child index is the piece index, and only each child's own active flag counts; for
        // example the first settlement prompt lights 54 BuildTags children.
        return Enumerable.Range(0, t.childCount).Where(i => t.GetChild(i).gameObject.activeSelf).ToList();
    }

    // What stands on a vertex, road or hex: the names of its pieces.
    static string Piece(string path)
    {
        Transform t = HostApp.Find(path).transform;
        // Child names joined by commas, empty when nothing stands there; in these tests the digit
        // in a name such as village1(Clone) is the acting seat.
        return string.Join(",", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name));
    }

    // The server's 201: the game scene loads through Switch and deals the map.
    void StartGame()
    {
        // Sent with run 0 so that Until can wait for GameControl itself; the 1.5 s after it lets
        // later checks read the dealt board.
        Server(201, Map(), 0);
        Until(() => Game() != null);
        Run(1.5f);
        Assert.Equal(GameMode.Online, GameSettingControl.Instance().mode);
    }

    // This player clicks a piece and confirms: the action goes to the room.
    JsonData Confirm(string piece)
    {
        // Clicks the piece, then the confirm button; the client's reply must be a 301, and its
        // body is returned.
        Click(piece);
        Click("Canvas/Sure/Btn_Sure");
        return Client(301);
    }

    [Fact]
    public void QuickJoinEntersTheRoomWhereTheServersGameRunsWithThisPlayersClicks()
    {
        // The hall's quick join: the web answers with the room and its members.
        string dir = Path.Combine(Path.GetTempPath(), "catan-online-web");
        // This folder serves the web: room/fastJoin.json is the quick-join reply, naming room 8
        // and the three members of Members(3).
        Directory.CreateDirectory(Path.Combine(dir, "room"));
        File.WriteAllText(Path.Combine(dir, "room", "fastJoin.json"), "{\"success\":true,\"data\":{\"room\":{\"roomid\":8},\"members\":" + JsonMapper.ToJson(Members(3)) + "}}");
        Connect(Me, dir);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Hall");
        Run(0.5f);
        Click("Canvas/Hall/RightSide/ButtonQuick");
        // Room 8 comes from the web reply, not the 7 that EnterRoom uses elsewhere.
        Assert.Equal(8, (int)Client(101)["roomid"]);
        Assert.True(Shown("Canvas/Room"));

        StartGame();
        // Seat 1's name label shows p1002, and hex 9, where Res has 0, holds the desert piece.
        Assert.Equal(new[] { "CatanIsland", "p1002", "Desert(Clone)" }, new[] { Engine.ActiveScene, Text("Canvas/Players/1/Name"), Piece("Board/Pices/9") });
        // Three player controls for three members, and the robber starts on the desert hex 9.
        Assert.Equal(new[] { 3, 9 }, new[] { Game().playerControls.Count, Game().RobberPosition });
        Assert.False(Shown("Canvas/Top/Btn_Exit") || Shown("Canvas/Top/Btn_Surrender"));

        Server(202, Turn(1, 0));
        Assert.Equal("请点击放置建筑!", Toast());
        // On this player's own settlement turn, all 54 vertices are highlighted.
        Assert.Equal(54, Tags("BuildTags").Count);
        JsonData build = Confirm("Board/Builds/10");
        // The 301 carries this user, action type 1 and vertex 10, with hasPost set.
        Assert.Equal(new[] { Me, 1, 10 }, Ints(build, "playerId", "actionType", "position"));
        Assert.True((bool)build["hasPost"]);
        Run(1f);
        // The settlement appears after a second and the highlights are cleared.
        Assert.Equal("village0(Clone)", Piece("Board/Builds/10"));
        Assert.Empty(Tags("BuildTags"));
        // The server's echo of this player's own settlement is not shown twice.
        Server(203, Act(0, 1, 10), 1f);
        Assert.Equal("village0(Clone)", Piece("Board/Builds/10"));

        Server(202, Turn(2, 0));
        Assert.Equal("请点击修建道路", Toast());
        List<int> roads = Tags("RoadTags");
        // Only the roads next to vertex 10 are offered, two or three depending on the vertex.
        Assert.InRange(roads.Count, 2, 3);
        // The first offered road is confirmed and goes out as action type 2 at that road.
        Assert.Equal(new[] { 2, roads[0] }, Ints(Confirm("Board/Roads/" + roads[0]), "actionType", "position"));

        // Another seat's turn: waiting, nothing to click; its placement is shown.
        Server(202, Turn(1, 1));
        // Prompts number seats from 1, so seat 1 is named as player 2; no vertex lights up on a
        // turn that is not this player's.
        Assert.Equal("等待2号玩家放置建筑", Toast());
        Assert.Empty(Tags("BuildTags"));
        // Seat 1's placement at vertex 40 appears as village1.
        Server(203, Act(1, 1, 40), 1f);
        Assert.Equal("village1(Clone)", Piece("Board/Builds/40"));
        // Nothing was logged into Engine.Exceptions, which also collects exceptions thrown by
        // event listeners.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TurnPromptsHighlightForThisPlayerAndWaitForOthers()
    {
        EnterRoom(Me, 3);
        StartGame();
        // The snapshot gives this user seat 0 with 10 cards on Snapshot's board, with the turn at
        // seat 1 and action type 12.
        Server(100, Snapshot(Me, 12, 1));
        GameControl gc = Game();
        // Me is user 1001, so seat 0's control is this player's.
        CatanPlayerControl mine = gc.playerControls[0];

        Server(202, Turn(12, 2));
        Assert.Equal("等待3号玩家投骰子", Toast());
        // The dice button is hidden while another seat rolls.
        Assert.False(Shown("Canvas/Buttons/Btn_Dice"));
        // This player's roll: the dice button sends 11; the server's dice produce.
        Server(202, Turn(12, 0));
        Assert.Equal("请投骰子", Toast());
        Click("Canvas/Buttons/Btn_Dice");
        // The dice button's 301 carries action type 11.
        Assert.Equal(11, (int)Client(301)["actionType"]);
        // The server's roll of 2 + 4 = 6 (Nums puts 6 on hexes 7 and 14) takes seat 0 from its 10
        // snapshot cards to 14.
        Server(203, Act(0, 11, dices: new[] { 2, 4 }), 6f);
        // After the roll the finish button is usable.
        Assert.True(gc.Btn_FinishAction.interactable);
        Assert.Equal(14, mine.ResourceCount);

        // The robber: every hex but the robber's; the player picks one next to seat 2's city 13.
        Server(202, Turn(6, 1));
        // A robber turn for another seat lights no hex.
        Assert.Equal("等待2号玩家放置强盗", Toast());
        Assert.Empty(Tags("PiceTags"));
        Server(202, Turn(6, 0));
        Assert.Equal("请点击放置强盗", Toast());
        // Every hex index 0..18 except 9, where robberStay put the robber.
        Assert.Equal(Enumerable.Range(0, 19).Where(i => i != 9), Tags("PiceTags"));
        // The first hex next to vertex 13, where seat 1 holds a city in the snapshot.
        int hex = gc.piceCoontrols.IndexOf(gc.buildControls[13].piceCoontrols[0]);
        // The robber move goes out as action type 6 with the chosen hex.
        Assert.Equal(new[] { 6, hex }, Ints(Confirm("Board/Pices/" + hex), "actionType", "position"));
        Run(1.5f);
        // Rob: the buildings of players with cards on the robber's hex.
        Server(202, Turn(7, 0));
        Assert.Equal("选择一位玩家掠夺资源", Toast());
        // Vertex 13 is among the buildings highlighted next to the robber.
        Assert.Contains(13, Tags("BuildTags"));
        // Robbing vertex 13 names seat 1 and its user 1002.
        Assert.Equal(new[] { 7, 1, 1002 }, Ints(Confirm("Board/Builds/13"), "actionType", "robPlayerSeat", "robPlayerId"));

        // Harvest and monopoly open the chooser; others wait.
        Server(202, Turn(13, 0));
        // Action type 13 on this player's turn opens the chooser titled Type3 and 14 opens Type2,
        // while 14 for seat 2 only prompts to wait.
        Assert.True(Shown("Canvas/ChooseResource/Title/Type3"));
        Server(202, Turn(14, 2));
        Assert.Equal("等待3号玩家选择垄断资源", Toast());
        Server(202, Turn(14, 0));
        Assert.True(Shown("Canvas/ChooseResource/Title/Type2"));
        // Closed by hand before the discard turn opens it again.
        gc.chooseResourceControl.CloseView();

        // Discard half of the 14 cards (the 4 stones, 2 rice, 1 sheep): 15, then 204 once dropped.
        Server(202, Turn(15, 0));
        Assert.True(Shown("Canvas/ChooseResource/Title/Type1"));
        foreach (string r in new[] { "Stone", "Stone", "Stone", "Stone", "Rice", "Rice", "Sheep" })
        {
            Click("Canvas/ChooseResource/Hand/" + r);
        }
        Click("Canvas/ChooseResource/Btn_Sure");
        JsonData drop = Client(301);
        Assert.Equal(15, (int)drop["actionType"]);
        // Stone is 5, Rice 4 and Sheep 3, so the seven dropped cards come out sorted as
        // [3,4,4,5,5,5,5].
        Assert.Equal("[3,4,4,5,5,5,5]", drop["castoff"].ToJson());
        Run(2f);
        // Two seconds after the drop the client sends a 204 with action type 4.
        Assert.Equal(4, (int)Client(204)["actionType"]);
        // 14 - 7 dropped = 7 cards left.
        Assert.Equal(7, mine.ResourceCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ActionsOfEverySeatAreShown()
    {
        EnterRoom(Me, 3);
        StartGame();
        Server(100, Snapshot(Me, 12, 1));
        GameControl gc = Game();
        // Controls are indexed by seat: p2 is seat 1 (user 1002), mine seat 0, p3 seat 2.
        CatanPlayerControl p2 = gc.playerControls[1], mine = gc.playerControls[0], p3 = gc.playerControls[2];

        // The road is sent with run 0 and the village right after, so one 3 s run covers both.
        Server(203, Act(1, 2, 20), 0);
        Server(203, Act(1, 1, 0), 3f);
        Assert.Equal(new[] { "road1(Clone)", "village1(Clone)" }, Pieces("Roads/20", "Builds/0"));
        // Action type 3 at the same vertex turns the village into city1.
        Server(203, Act(1, 3, 0), 3f);
        Assert.Equal("city1(Clone)", Piece("Board/Builds/0"));
        int sheep = p2.sheep, rice = p2.rice;
        // A trade: res [4] received and castoff [3, 3] given, so sheep (3) drops by 2 and rice (4)
        // rises by 1.
        Server(203, Act(1, 4, res: new[] { 4 }, castoff: new[] { 3, 3 }), 2f);
        Assert.Equal(new[] { sheep - 2, rice + 1 }, new[] { p2.sheep, p2.rice });

        // Action type 6 moves the robber to hex 4.
        Server(203, Act(1, 6, 4), 1.5f);
        Assert.Equal(4, gc.RobberPosition);
        PlayerActionBean rob = Act(1, 7, res: new[] { 4 });
        // Seat 1 robs seat 0, this player, of one rice (res [4]).
        rob.robPlayerSeat = 0;
        int myRice = mine.rice;
        Server(203, rob);
        // Being the robbed seat shows this player a message.
        Assert.Equal("你被抢劫了!", Message());
        Run(1f);
        // rice was read before the trade, so seat 1 ends at rice + 1 + 1 = rice + 2, and this
        // player has one fewer.
        Assert.Equal(new[] { myRice - 1, rice + 2 }, new[] { mine.rice, p2.rice });

        PlayerActionBean card = Act(1, 8);
        // cardIndex 3 becomes the bought card's type, so seat 1's snapshot card of type 2 is
        // followed by a 3.
        card.cardIndex = 3;
        Server(203, card);
        Assert.Equal(new[] { 2, 3 }, p2.cards.Select(c => c.cardType));
        card = Act(1, 9);
        // Action type 9 adds a knight to seat 1's snapshot value of 1, shown as 2.
        Server(203, card, 2f);
        Assert.Equal("侠客 2", Text("Canvas/Players/1/Knights"));

        // The dice: a 7 brings the robber out.
        Server(203, Act(1, 11, dices: new[] { 3, 4 }), 2.5f);
        // 3 + 4 = 7: the dice sprites are named after the faces, and the 7 shows the rob notice.
        Assert.Equal(new[] { "dice3", "dice4" }, new[] { Sprite(gc.dice1), Sprite(gc.dice2) });
        Assert.True(Shown("Canvas/RobToast"));

        int brick = p2.brick;
        rice = p2.rice;
        // Action type 13 with res [2, 4] gives seat 1 one brick and one rice.
        Server(203, Act(1, 13, res: new[] { 2, 4 }), 2f);
        Assert.Equal(new[] { brick + 1, rice + 1 }, new[] { p2.brick, p2.rice });
        // The three seats' stone is summed first; the monopoly on resource 5 moves all of it to
        // seat 1 and leaves the others at 0.
        int stone = p2.stone + mine.stone + p3.stone, wood = p2.wood;
        Server(203, Act(1, 14, res: new[] { 5 }), 3f);
        Assert.Equal(new[] { stone, 0, 0 }, new[] { p2.stone, mine.stone, p3.stone });
        // Action type 15 discards castoff [1, 1], two wood.
        Server(203, Act(1, 15, castoff: new[] { 1, 1 }), 2f);
        Assert.Equal(wood - 2, p2.wood);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SurrenderOldMessagesAndGameOverInATwoPlayerGame()
    {
        EnterRoom(Me, 2);
        StartGame();
        // With two members this player can surrender; the button and its confirm send a 310 with
        // this user.
        Click("Canvas/Top/Btn_Surrender");
        Click("Canvas/SureSurrender/Btn_Sure");
        Assert.Equal(Me, (int)Client(310)["playerId"]);
        Server(400, new SurrenderBean { playerId = Me, leftTime = 65 }, 0.2f);
        // leftTime 65 s is shown as 1 minute 5 seconds.
        Assert.Equal("1分5秒后才允许认输", Message());

        // Ordered by the server's timestamp: an older message is dropped, an equal one shown.
        long now = stamp;
        // This line takes now + 1; the next reuses now, older than it, so it is dropped and the
        // toast keeps the Turn(1, 1) prompt.
        Server(202, Turn(1, 1), 0);
        Server(202, Turn(2, 1), 0.5f, now);
        Assert.Equal("等待2号玩家放置建筑", Toast());
        // A line that is not JSON is dropped; the line that came with it is still shown.
        tester.GetStream().Write(Encoding.UTF8.GetBytes("{oops}\n"));
        // The bad line before it went straight to the socket; this one's timestamp equals the last
        // one sent, so it is shown.
        Server(202, Turn(2, 1), 0.5f, stamp);
        Assert.Equal("等待2号玩家修建道路", Toast());

        // A 206 in which this user surrendered and user 1002 won.
        Server(206, new GameOverBean
        {
            winnerId = 1002, surrenderPlayerId = Me, gamecosttime = 3725, gameround = 12, playerlist = new List<GameOverPlayerBean>
            {
                new GameOverPlayerBean { playerId = 1002, score = 10, addExp = 5, addGold = 20, addStanding = 3 },
                new GameOverPlayerBean { playerId = Me, score = 4, addExp = 2, addGold = 5, addStanding = -3 },
            },
        }, 0.2f);
        Assert.Equal("你认输了", Message());
        Run(3f);
        // gamecosttime 3725 s = 1 h 2 min 5 s, followed by gameround 12.
        Assert.Equal("本局游戏历时1小时2分5秒12轮次", Text("Canvas/GameOver/UseTime"));
        // Rows follow playerlist order; Exp, Gold and Fight show this user's own row (2, 5, -3).
        Assert.Equal(new[] { "p1002", "10分", "p1001", "4分", "2", "5", "-3" }, new[] { "Row0/Name", "Row0/ScoreBox/Score", "Row1/Name", "Row1/ScoreBox/Score", "Exp", "Gold", "Fight" }.Select(p => Text("Canvas/GameOver/" + p)));
        // No third row with two players.
        Assert.False(Shown("Canvas/GameOver/Row2/Name"));

        // The ad that protects the standing, once; then back to the hall (and its room).
        Advertisement.Shown.Clear();
        // Advertisement.Shown was cleared above, so only this click's placement is listed.
        Click("Canvas/GameOver/Btn_ZLBH");
        Assert.Equal(new[] { "rewardedProtect" }, Advertisement.Shown);
        // The protect button hides after its one use.
        Assert.False(Shown("Canvas/GameOver/Btn_ZLBH"));
        Click("Canvas/GameOver/Btn_Exit");
        Assert.Equal("Hall", Engine.ActiveScene);
        // Back in the hall the room id stays 7.
        Assert.Equal(7, NetManager.Instance().userData.curRoomData.roomid);
    }

    [Fact]
    public void SpectatorWatchesWithExitAndNoMicOrActions()
    {
        // User 1009 is not among users 1001..1003, so it watches.
        EnterRoom(1009, 3);
        GVoiceController.Instance().Setup();
        // The mic is switched on before the game; the game scene leaves it closed for a spectator.
        GVoiceController.Instance().SwitchMic();
        StartGame();
        GameControl gc = Game();
        // meSeat -1 marks no seat.
        Assert.Equal(-1, gc.meSeat);
        Assert.True(Shown("Canvas/Top/Btn_Exit"));
        Assert.False(Shown("Canvas/Top/Btn_Surrender") || GCloudVoice.Engine.MicOpen);
        Assert.Equal("btnMicOff", Sprite(gc.btn_speak.transform));
        Click("Canvas/Top/Btn_Speak");
        // The speak button answers a spectator with a message instead of opening the mic.
        Assert.Equal("你在旁观，不能发言", Message());

        Server(202, Turn(1, 0));
        // A spectator waits even on seat 0's turn, named player 1, and gets no highlights.
        Assert.Equal("等待1号玩家放置建筑", Toast());
        Assert.Empty(Tags("BuildTags"));
        Server(202, Turn(12, 0));
        // Neither the dice button nor the cards button is usable.
        Assert.False(Shown("Canvas/Buttons/Btn_Dice") || gc.Btn_UseCards.interactable);

        // 207, the forced end: the spectator is told which seat surrendered.
        Server(207, new GameOverBean { surrenderPlayerId = 1002, playerlist = new List<GameOverPlayerBean>() }, 0.2f);
        // surrenderPlayerId 1002 is seat 1, named player 2.
        Assert.Equal("2号玩家认输了", Message());
        Run(3f);
        Assert.True(Shown("Canvas/GameOver"));

        // Leaving: the spectator leaves the room too.
        Click("Canvas/Top/Btn_Exit");
        // Leaving sends a 102 with the spectator's user id; in the hall the room id is 0.
        Click("Canvas/SureExit/Btn_Sure");
        Assert.Equal(1009, (int)Client(102)["userid"]);
        Assert.Equal("Hall", Engine.ActiveScene);
        Assert.Equal(0, NetManager.Instance().userData.curRoomData.roomid);
    }

    [Fact]
    public void ReconnectAsksForTheSnapshotAndRebuildsTheBoardOnce()
    {
        EnterRoom(Me, 3);
        StartGame();
        Server(202, Turn(1, 0));
        // This player's settlement at 10 goes out before the 500 arrives.
        Confirm("Board/Builds/10");
        Run(1f);

        Server(500, "{}", 0.2f);
        // A 500 makes the client ask for the snapshot with a 100 carrying this user.
        Assert.Equal(Me, (int)Client(100)["playerId"]);
        // Back from the background with the connection gone: connect again and ask for the snapshot.
        NetManager.Instance().ResetAllClient();
        // After ResetAllClient drops the connection, CheckClient connects again, sending 101 for
        // room 7 and then another 100.
        NetManager.Instance().CheckClient();
        Assert.Equal(7, (int)Client(101)["roomid"]);
        Assert.Equal(Me, (int)Client(100)["playerId"]);
        // Another player's snapshot is not for this client.
        Server(100, Snapshot(1002, 12, 0));
        // The snapshot for user 1002 leaves the board untouched, with the village at 10 still
        // there.
        Assert.Equal("village0(Clone)", Piece("Board/Builds/10"));

        RecoverBean snapshot = Snapshot(Me, 12, 0);
        snapshot.currentCardNo = 3;
        snapshot.robberStay = 4;
        // The same snapshot twice; the checks below see a single rebuild, such as one card in
        // Adder.
        Server(100, snapshot);
        Server(100, snapshot);
        GameControl gc = Game();
        // Vertex 10 is empty because the snapshot has no building there; 39 and 16 are seat 0's
        // village and city, 13 seat 1's city, 71 seat 2's road, and hex 1 with Res 4 holds Rice.
        Assert.Equal(new[] { "", "village0(Clone)", "city0(Clone)", "city1(Clone)", "road2(Clone)", "Rice(Clone)" },
            Pieces("Builds/10", "Builds/39", "Builds/16", "Builds/13", "Roads/71", "Pices/1"));
        // Resource counts 10, 6, 4 and village counts 1, 0, 2 from Snapshot's seats; knights 0, 1,
        // 2 from useKnight.
        Assert.Equal(new[] { 10, 6, 4 }, gc.playerControls.Select(p => p.ResourceCount));
        Assert.Equal(new[] { 1, 0, 2 }, gc.playerControls.Select(p => p.Builded1Num));
        Assert.Equal(new[] { 0, 1, 2 }, gc.playerControls.Select(p => p.riderNum));
        // robberStay 4 replaces Snapshot's 9.
        Assert.Equal(4, gc.RobberPosition);
        Assert.True(Shown("Canvas/RoadFlag"));
        // longestRoadSeatNum 0 puts the road flag at seat 0's flag position.
        Assert.Equal(gc.playerControls[0].roadFlag.transform.position, gc.RoadFlag.transform.position);
        Transform adder = HostApp.Find("Canvas/Adder").transform;
        Assert.Equal(1, adder.childCount);
        // currentCardNo 3 shows as one card3.
        Assert.Equal("card3", Sprite(adder.GetChild(0)));
        // Action type 12 at seat 0 is this player's roll, so the roll prompt shows and the dice
        // button works.
        Assert.Equal(new[] { "p1002", "请投骰子" }, new[] { Text("Canvas/Players/1/Name"), Toast() });
        Assert.True(gc.Btn_Dice.interactable);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void VoiceGiftsAndChat()
    {
        EnterRoom(Me, 3);
        GVoiceController.Instance().Setup();
        StartGame();
        GameControl gc = Game();
        Click("Canvas/Top/Btn_Chat");
        Assert.Equal("聊天", Text("Canvas/ChatDlg/Title"));
        Click("Canvas/ChatDlg/Btn_Close");
        Assert.False(Shown("Canvas/ChatDlg"));

        Click("Canvas/Top/Btn_Speak");
        // The first speak click opens the mic and switches the icon on; the second switches it off
        // again.
        Assert.True(GCloudVoice.Engine.MicOpen);
        Assert.Equal("btnMicOn", Sprite(gc.btn_speak.transform));
        Click("Canvas/Top/Btn_Speak");
        Assert.Equal("btnMicOff", Sprite(gc.btn_speak.transform));
        // The listen click opens the speaker.
        Click("Canvas/Top/Btn_Listen");
        Assert.True(GCloudVoice.Engine.SpeakerOpen);
        Assert.Equal("btnSpeakerOn", Sprite(gc.btn_listen.transform));

        // The members' voice ids come through the room; the voice service's events move the flags.
        NetManager.Instance().netSendMsg.Send_VoiceMemberIDChange(21);
        // Send_VoiceMemberIDChange(21) sends a 103 with this user and voice id 21.
        Assert.Equal(new[] { Me, 21 }, Ints(Client(103), "userid", "voiceMemberID"));
        // The room maps user 1002 to voice id 22; the voice event pairs 22 with 1 to show seat 1's
        // speak mark and with 0 to hide it.
        Server(103, "{\"userid\":1002,\"voiceMemberID\":22}", 0.1f);
        GCloudVoice.Engine.RaiseMemberVoice(new[] { 22, 1 });
        Run(0.1f);
        Assert.True(Shown("Canvas/Players/1/Speak"));
        GCloudVoice.Engine.RaiseMemberVoice(new[] { 22, 0 });
        Run(0.1f);
        Assert.False(Shown("Canvas/Players/1/Speak"));

        // A click on a seat opens the gift dialog; a gift goes to the room.
        Click("Canvas/Players/1");
        // Clicking seat 1 opens the gift dialog; Gift2 then sends a 104 to user 1002 with gift id
        // 2.
        Assert.True(Shown("Canvas/SendGift"));
        Click("Canvas/SendGift/Panel/Gift2");
        JsonData gift = Client(104);
        Assert.Equal(new[] { Me, 1002, 2 }, Ints(gift, "userid", "targetuserid", "giftid"));
        // The room's gifts: this player's flies from the dialog, others' from the sender (a
        // spectator's from the watch point), each to the receiver's head.
        Fly(gift.ToJson(), HostApp.Find("Canvas/SendGift/Panel/Gift2"), gc.playerControls[1]);
        // Seat 2's user 1003 sends to seat 0, so the gift leaves from seat 2's head icon.
        Fly("{\"userid\":1003,\"targetuserid\":1001,\"giftid\":1}", gc.playerControls[2].headIconImage.gameObject, gc.playerControls[0]);
        // User 1009 is not a member, so its gift starts at watchPosition.
        Fly("{\"userid\":1009,\"targetuserid\":1003,\"giftid\":3}", gc.watchPosition, gc.playerControls[2]);
        Assert.Empty(Engine.Exceptions);
    }

    void Fly(string gift, GameObject from, CatanPlayerControl to)
    {
        // The gift's clone under Canvas is named after its gift id, for example gift2(Clone).
        string name = "Canvas/gift" + (int)JsonMapper.ToObject(gift)["giftid"] + "(Clone)";
        Server(104, gift, 0);
        // Exactly one frame, so the gift must still be within a tenth of the way from start to the
        // receiver's head.
        Engine.Step(HostApp.FrameTime);
        Transform flying = HostApp.Find(name).transform;
        // One frame of the 0.8 s flight.
        Vector3 start = from.transform.position, end = to.headIconImage.transform.position;
        Assert.True(Vector3.Distance(start, flying.position) < Vector3.Distance(start, end) / 10);
        Assert.EndsWith("Start", Sprite(flying));
        // 0.85 s passes the 0.8 s flight, so the gift sits exactly on the head with its End
        // sprite.
        Run(0.85f);
        Assert.Equal(end, flying.position);
        Assert.EndsWith("End", Sprite(flying));
        // 1.2 s later the clone is gone.
        Run(1.2f);
        Assert.Null(HostApp.Find(name));
    }

    [Fact]
    public void OwnEchoesAreSkippedButHostedAndServerChosenActionsApply()
    {
        EnterRoom(Me, 3);
        StartGame();
        // Hosted and posted while this player holds no action: applied.
        PlayerActionBean hosted = Act(0, 1, 30);
        // isRobot with hasPost while this player has no pending action: the settlement at 30 is
        // applied.
        hosted.isRobot = hosted.hasPost = true;
        Server(203, hosted, 1f);
        Assert.Equal("village0(Clone)", Piece("Board/Builds/30"));
        Server(202, Turn(1, 0));
        // Hosted before the player posted: the prompt closes and the robot's settlement is shown.
        hosted = Act(0, 1, 12);
        // isRobot without hasPost during this player's settlement prompt: the highlights close and
        // the robot's village at 12 shows.
        hosted.isRobot = true;
        Server(203, hosted, 1f);
        Assert.Equal("village0(Clone)", Piece("Board/Builds/12"));
        Assert.Empty(Tags("BuildTags"));

        // Hosted after the player posted the same action: the client asks for the snapshot.
        Server(202, Turn(2, 0));
        int road = Tags("RoadTags")[0];
        // This player posts the road first; the robot echo of that same action then makes the
        // client request the snapshot with a 100.
        Confirm("Board/Roads/" + road);
        hosted = Act(0, 2, road);
        hosted.isRobot = hosted.hasPost = true;
        Server(203, hosted, 0.2f);
        Assert.Equal(Me, (int)Client(100)["playerId"]);

        // The card this player buys is the server's choice, so that echo is applied.
        PlayerActionBean card = Act(0, 8);
        // The server picks a bought card's type, so the echo of this player's own buy adds type 4;
        // without a snapshot this game holds no other card.
        card.cardIndex = 4;
        Server(203, card);
        Assert.Equal(new[] { 4 }, Game().playerControls[0].cards.Select(c => c.cardType));
    }

    static string UserFile()
    {
        // The same user as Me.
        string file = Path.Combine(Path.GetTempPath(), "catan-online-user.json");
        File.WriteAllText(file, "{\"userid\":1001,\"nickname\":\"me\",\"gameid\":14}");
        return file;
    }

    [Fact]
    public void ReplayPlaysTheRecordOnItsOwnAndReturnsToTheHall()
    {
        // The record: the members, then the room's messages (recorded from the relay).
        List<string> record = new List<string> { JsonMapper.ToJson(Members(3)) };
        // The record's first line is the member list, and each later line is exactly what Server
        // sent; the replay's seats come from that first line.
        EnterRoom(Me, 0);
        record.Add(Server(201, Map(), 0));
        record.Add(Server(202, Turn(1, 1), 0));
        record.Add(Server(203, Act(1, 1, 10), 0));
        record.Add(Server(206, new GameOverBean { winnerId = 1002, playerlist = new List<GameOverPlayerBean> { new GameOverPlayerBean { playerId = 1002, score = 10 } } }, 0));
        // The live connection is dropped before the replay starts.
        NetManager.Instance().ResetAllClient();
        string file = Path.Combine(Path.GetTempPath(), "catan-online-record.txt");
        File.WriteAllText(file, string.Join("\n", record));

        // HostApp plays the record file on its own.
        HostApp.Start(HostApp.Parse(new[] { "--user", UserFile(), "--web", server.BaseUrl, "--record", file }));
        Assert.True(CommonFunc.IsInReplayMode());
        Until(() => Toast() == "等待2号玩家放置建筑");
        Assert.Equal(GameMode.History, GameSettingControl.Instance().mode);
        // At the Turn(1, 1) prompt seat 1's name shows but vertex 10 is still empty, because the
        // replay paces its lines.
        Assert.Equal(new[] { "p1002", "" }, new[] { Text("Canvas/Players/1/Name"), Piece("Board/Builds/10") });
        // Within 5 s the next line places seat 1's village at 10.
        Assert.True(Engine.RunUntil(() => Piece("Board/Builds/10") != "", 5f, HostApp.FrameTime));
        Assert.Equal("village1(Clone)", Piece("Board/Builds/10"));
        Until(() => Shown("Canvas/GameOver"));
        Assert.Equal("10分", Text("Canvas/GameOver/Row0/ScoreBox/Score"));

        Click("Canvas/GameOver/Btn_Exit");
        Assert.Equal("Hall", Engine.ActiveScene);
        // Leaving returns to the hall, ends replay mode and clears the member list.
        Assert.False(CommonFunc.IsInReplayMode());
        Assert.Empty(NetManager.Instance().userData.roomMemberDataList);
    }

    [Fact]
    public void ReplayPassesOverLinesTheGameDropsAndPaysTheDiceBeforeTheNextBuild()
    {
        List<string> record = new List<string> { JsonMapper.ToJson(Members(3)) };
        EnterRoom(Me, 0);
        record.Add(Server(201, Map(), 0));
        record.Add(Server(100, Snapshot(Me, 12, 0), 0));
        // Two lines that are not JSON and a 500 with an empty body sit in the record; the replay
        // passes over them.
        record.AddRange(new[] { "oops", "{oops}", Server(500, "", 0) });
        record.Add(Server(203, Act(0, 11, dices: new[] { 3, 5 }), 0)); // 8: the settlement at 39 on hex 16 pays 1
        // 10 snapshot cards + 1 from the 8 = 11; the upgrade at 39 then takes 5, giving the 6
        // checked below.
        record.Add(Server(203, Act(0, 3, 39), 0));
        record.Add(Server(206, new GameOverBean { winnerId = 1001, playerlist = new List<GameOverPlayerBean>() }, 0));
        NetManager.Instance().ResetAllClient();
        string file = Path.Combine(Path.GetTempPath(), "catan-online-record.txt");
        File.WriteAllText(file, string.Join("\n", record));

        HostApp.Start(HostApp.Parse(new[] { "--user", UserFile(), "--web", server.BaseUrl, "--record", file }));
        // A 60 s budget for the whole record.
        Assert.True(Engine.RunUntil(() => Shown("Canvas/GameOver"), 60f, HostApp.FrameTime));
        Run(2f);
        // The resource label and the count both read 6.
        Assert.Equal("资源 6", Game().playerControls[0].resourceLabel.text);
        Assert.Equal(6, Game().playerControls[0].ResourceCount);
    }

    [Fact]
    public void TutorialAdvancesOnlyOnTheExpectedClicks()
    {
        // Guide mode with the user file, and no server or room.
        HostApp.Start(HostApp.Parse(new[] { "CatanIsland", "--mode", "Guide", "--user", UserFile() }));
        GameControl gc = Game();
        // The tutorial board has cities at 40 and 53, for seats 0 and 2.
        Assert.Equal(new[] { "city0(Clone)", "city2(Clone)" }, Pieces("Builds/40", "Builds/53"));
        Assert.True(Shown("Canvas/Guide/Step0"));
        // Execute without Click's empty-reply check; a road click before the roll must not advance
        // to Step2.
        HostApp.Execute("click Canvas/Buttons/Btn_road");
        Assert.False(Shown("Canvas/Guide/Step2"));

        Click("Canvas/Buttons/Btn_Dice");
        Run(2f);
        // The tutorial's roll shows 2 and 4, and Step0 closes.
        Assert.Equal(new[] { "dice2", "dice4" }, new[] { Sprite(gc.dice1), Sprite(gc.dice2) });
        Assert.False(Shown("Canvas/Guide/Step0"));
        Until(() => Shown("Canvas/Guide/Step1"));

        Click("Canvas/Buttons/Btn_road");
        Assert.True(Shown("Canvas/Guide/Step2"));
        // A road other than 41 opens no confirm dialog; only 41 does.
        Click("Board/Roads/" + Tags("RoadTags").Find(r => r != 41));
        Assert.False(Shown("Canvas/Sure"));
        Click("Board/Roads/41");
        Click("Canvas/Sure/Btn_Sure");
        Until(() => Shown("Canvas/Guide/Step3"));
        // Each step advances only after its confirmed action: the road at 41, the village at 28,
        // then its upgrade to a city.
        Assert.Equal("road0(Clone)", Piece("Board/Roads/41"));

        Click("Canvas/Buttons/Btn_build");
        Assert.True(Shown("Canvas/Guide/Step4"));
        Click("Board/Builds/28");
        Click("Canvas/Sure/Btn_Sure");
        Until(() => Shown("Canvas/Guide/Step5"));
        Assert.Equal("village0(Clone)", Piece("Board/Builds/28"));

        Click("Canvas/Buttons/Btn_levelUpBuild");
        Click("Board/Builds/28");
        Click("Canvas/Sure/Btn_Sure");
        Until(() => Shown("Canvas/Guide/Step6"));
        Assert.Equal("city0(Clone)", Piece("Board/Builds/28"));

        Click("Canvas/Buttons/Btn_BuyCard");
        Click("Canvas/Sure/Btn_Sure");
        Run(2f);
        // The bought card is of type 5.
        Assert.Equal(5, gc.playerControls[0].cards[0].cardType);
        // Jumping out returns to the hall.
        Click("Canvas/Top/Btn_Jump");
        Assert.Equal("Hall", Engine.ActiveScene);
    }
}
