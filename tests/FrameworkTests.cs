/*
 * Runs the game framework's base classes through a small derived game: Seat, Master, Game and
 * NormalGame override only what the framework calls and record the calls. Setup resets the engine,
 * registers a "Framework" scene built by BuildGame, and sets the static run mode, player count and
 * timeout along with the signed-in user 7 and the room members. Load then enters that scene and
 * steps one frame. Tests drive the scene by clicking paths through HostApp, by feeding messages
 * built with Msg and by stepping game time. RealWait and Room cover the parts that run on real
 * time or against a local room server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using gcloud_voice;
using GameServerStub;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game framework (AlvaraBaseGameControl, AlvaraBaseMaster, AlvaraBasePlayerControl, AlvaraNormalGameControl)
// played through a minimal game of each kind, as a game would derive it.
public class FrameworkTests
{
    const float Dt = HostApp.FrameTime;

    /// <summary>
    /// Records each second passed to RefreshPlayerActionTime, so the countdown test can compare the
    /// whole sequence; ResetPlayerControl clears it.
    /// </summary>
    class Seat : AlvaraBasePlayerControl
    {
        public int seat;
        public List<int> seconds = new List<int>();

        public override AlvaraBasePlayerBean CreateEmptyPlayerBean()
        {
            return new AlvaraBasePlayerBean { skinUrlList = new List<string> { "" } };
        }

        public override void ResetPlayerControl()
        {
            seconds.Clear();
        }

        public override void RefreshPlayerActionTime(int second)
        {
            seconds.Add(second);
        }

        public override void Btn_Head_Click()
        {
            // Looks up the room member sitting at this seat and passes its user id on, so the room
            // must contain a member at that seat.
            callBack_ClickHead(NetManager.Instance().userData.roomMemberDataList.Find(m => m.seatNum == seat).userid);
        }
    }

    /// <summary>
    /// Stores the players it is given and every message it receives. AutoAction counts its calls
    /// and records the thread it ran on, which the timer test compares with the test's own thread.
    /// </summary>
    class Master : AlvaraBaseMaster
    {
        public List<AlvaraBasePlayerBean> players;
        public List<string> received = new List<string>();
        public int autoActions, autoThread;

        public override void RefreshPlayers(List<AlvaraBasePlayerBean> players)
        {
            this.players = players;
        }

        public override void StartMaster(List<AlvaraBasePlayerBean> players)
        {
            // Sets the single mode before storing the players; the single-game test asserts
            // master.mode equals Mode_Single.
            mode = Mode_Single;
            RefreshPlayers(players);
        }

        public override void ReceiveMessage(string msg)
        {
            received.Add(msg);
        }

        public override void AutoAction()
        {
            autoActions++;
            autoThread = Environment.CurrentManagedThreadId;
        }
    }

    class Game : AlvaraBaseGameControl
    {
        public Master master;
        public List<string> acted = new List<string>(), recovered = new List<string>();
        public List<float> speeds = new List<float>();
        public int resets, cancels;

        public override void InitPlayerControls()
        {
            // Takes the first playerNum children of Seats, so with two players, seats 2 and 3 are
            // built but not used.
            playerControls = new List<AlvaraBasePlayerControl>();
            for (int i = 0; i < playerNum; i++)
            {
                playerControls.Add(transform.Find("Seats").GetChild(i).GetComponent<Seat>());
            }
        }

        public override AlvaraBaseMaster CreateSingleGameMaster()
        {
            // Keeps the master it creates so tests can read it. Continuing a single game calls
            // this again, and the test asserts that the new master is a different object.
            return master = new Master();
        }

        public override void ResetGame()
        {
            resets++;
            // A reset also clears every seat's recorded seconds.
            playerControls.ForEach(p => p.ResetPlayerControl());
        }

        public override void InitGuideData()
        {
            // Two guide pages; the tutorial test expects page 0 to be passed to RecoverGame.
            guideDatas = new[] { "{\"page\":0}", "{\"page\":1}" };
        }

        public override void CancelSelfAction()
        {
            cancels++;
        }

        public override void RecoverGame(string body)
        {
            recovered.Add(body);
        }

        // 202: the turn of the seat in body
        public override void ActAMessage(string message)
        {
            acted.Add(message);
            // Records Time.timeScale as each message is acted on, to show when a backlog is sped
            // up.
            speeds.Add(Time.timeScale);
            AlvaraBaseMessageBean bean = JsonUtility.FromJson<AlvaraBaseMessageBean>(message);
            if (bean.code == 202)
            {
                // Code 202 names the seat whose turn it is, and timeLeft restarts from the static
                // timeout.
                turnSeat = int.Parse(bean.body);
                timeLeft = timeout;
            }
            // Each message holds the queue for one second of game time before the next one is
            // handled.
            InvokeCompleteMessage(1f);
        }

        public override Vector3 GetAimPisitionFromUserId(int userId)
        {
            RoomMemberData member = NetManager.Instance().userData.roomMemberDataList.Find(m => m.userid == userId);
            // A user id that is not among the room members gives Vector3.zero; otherwise the
            // position of that member's seat is returned.
            return member == null ? Vector3.zero : playerControls[member.seatNum].transform.position;
        }
    }

    class NormalGame : AlvaraNormalGameControl
    {
        public override void Btn_AlertExit_Sure_Click()
        {
            // Plays the button sound and loads the hall; the test checks that Canvas/Normal is
            // gone afterwards.
            soundPlayer.playSound(sound_normalBtn);
            SceneManager.LoadScene("Hall");
        }
    }

    /// <summary>
    /// Four separate sprite objects, so Assert.Same can tell which one the mic and voice buttons
    /// show.
    /// </summary>
    static readonly Sprite micOn = new Sprite(), micOff = new Sprite(), voiceOn = new Sprite(), voiceOff = new Sprite();

    static RoomMemberData Member(int userid, int seat, string nick)
    {
        return new RoomMemberData { userid = userid, seatNum = seat, nickName = nick, skinUrlList = new List<string> { "" } };
    }

    // The signed-in user 7 and the room's members; the game scene is registered, not loaded.
    static void Setup(RunMode mode, int players, params RoomMemberData[] members)
    {
        // Clears the engine, then registers the Framework scene without loading it; the scene is
        // only built when Load enters it.
        Engine.Reset();
        Engine.ClearRegistrations();
        Scenes.Register();
        Engine.RegisterScene("Framework", BuildGame);
        GCloudVoice.Reset();
        AlvaraBaseGameControl.mode = mode;
        AlvaraBaseGameControl.playerNum = players;
        // Starts with no timeout; the countdown test sets 11 after loading.
        AlvaraBaseGameControl.timeout = 0;
        // A new UserData replaces the old one, so members and room data from an earlier Setup in
        // the same test are dropped.
        UserData user = NetManager.Instance().userData = new UserData { userid = 7, nickname = "me" };
        user.wearedUrlList.Add("");
        user.roomMemberDataList.AddRange(members);
        NetManager.Instance().systemConfigData = new SystemConfigData { isOpenGame = true };
        new GameObject("GVoiceController").AddComponent<GVoiceController>();
    }

    static Game Load()
    {
        SceneManager.LoadScene("Framework");
        // One frame lets the scene build before FindObjectOfType looks for the Game.
        Engine.Step(Dt);
        return UnityEngine.Object.FindObjectOfType<Game>();
    }

    static GameObject Find(string path)
    {
        return HostApp.Find("Canvas/Game/" + path);
    }

    static void Click(string path)
    {
        // Any reply other than the empty string fails the click with that text.
        Assert.Equal("", HostApp.Execute("click Canvas/" + path));
    }

    static GameObject Alert(Transform t, string name, UnityEngine.Events.UnityAction sure, UnityEngine.Events.UnityAction cancel)
    {
        GameObject alert = Build.Node(t, name, false);
        Build.Button(alert.transform, "Sure", sure);
        Build.Button(alert.transform, "Cancel", cancel);
        return alert;
    }

    static AlvaraAudioPlayer Sound(Transform t)
    {
        AlvaraAudioPlayer player = Build.Node<AlvaraAudioPlayer>(t, "Sound");
        player.player = player.gameObject.AddComponent<AudioSource>();
        return player;
    }

    /// <summary>
    /// Builds the objects the framework reads: the canvas, the Game with buttons wired to its click
    /// handlers, the exit and surrender alerts, the game-over, gift and guide views, a watcher
    /// point, a sound player and four seats.
    /// </summary>
    static void BuildGame()
    {
        Build.Camera();
        Transform canvas = Build.Node<Canvas>(null, "Canvas").transform;
        Game game = Build.Node<Game>(canvas, "Game");
        Transform t = game.transform;
        game.canvasScaler = canvas.gameObject.AddComponent<CanvasScaler>();
        game.canvasRootTransform = t;
        game.btn_eixtGame = Build.Button(t, "Btn_Exit", game.Btn_ExitGame_Click).gameObject;
        game.btn_surrenderGame = Build.Button(t, "Btn_Surrender", game.Btn_SurrenderGame_Click, false).gameObject;
        game.btn_jumpGuid = Build.Button(t, "Btn_JumpGuide", game.Btn_ExitGame_Click, false).gameObject;
        game.btn_showChat = Build.Button(t, "Btn_Chat", game.Btn_Chat_Click).gameObject;
        game.btn_mic = Build.Button(t, "Btn_Mic", game.Btn_begSpeak_click).gameObject;
        game.btn_voice = Build.Button(t, "Btn_Voice", game.Btn_Listen_Click).gameObject;
        game.btn_mic.AddComponent<Image>();
        game.btn_voice.AddComponent<Image>();
        game.sprite_micOn = micOn;
        game.sprite_micOff = micOff;
        game.sprite_voiceOn = voiceOn;
        game.sprite_voiceOff = voiceOff;
        game.alertView_exit = Alert(t, "AlertExit", game.Btn_AlertExit_Sure_Click, game.Btn_AlertExit_Cancel_Click);
        game.alertView_surrender = Alert(t, "AlertSurrender", game.Btn_AlertSurrender_Sure_Click, game.Btn_AlertSurrender_Cancel_Click);
        game.view_gameOver = Build.Node(t, "GameOver", false);
        Build.Button(game.view_gameOver.transform, "Continue", game.Btn_Continue_Click);
        Build.Button(game.view_gameOver.transform, "Share", game.Btn_Share_Click);
        game.giftView = Build.Node<GiftDlg>(t, "Gift", false).gameObject;
        // Gift2 sits 100 below the gift panel; the gift test expects gift 2 to start at this
        // node's world position.
        Build.Node(Build.Node(game.giftView.transform, "Panel").transform, "Gift2").transform.localPosition = new Vector3(0, -100, 0);
        game.watcherPoint = Build.Node(t, "Watcher");
        // A gift from a user with no seat starts from this point at y -300.
        game.watcherPoint.transform.localPosition = new Vector3(0, -300, 0);
        game.soundPlayer = Sound(t);
        game.sound_timeAlert10 = new AudioClip();
        game.sound_timeAlert5 = new AudioClip();
        game.guideView = Build.Node(t, "Guide", false);
        for (int page = 0; page < 2; page++)
        {
            GameObject p = Build.Node(game.guideView.transform, "Page" + page, false);
            Build.Node(p.transform, "Step0", false);
            Build.Node(p.transform, "Step1", false);
        }
        Transform seats = Build.Node(t, "Seats").transform;
        for (int i = 0; i < 4; i++)
        {
            Seat seat = Build.Node<Seat>(seats, "Seat" + i);
            seat.seat = i;
            // Seats are 100 apart, at x -150, -50, 50 and 150 and y 200.
            seat.transform.localPosition = new Vector3(100 * i - 150, 200, 0);
            seat.label_nickname = Build.Label(seat.transform, "Name");
            Button head = Build.Button(seat.transform, "Head", seat.Btn_Head_Click);
            seat.image_headIcon = head.gameObject.AddComponent<Image>();
            head.gameObject.AddComponent<AsyncImageDownload>();
            seat.image_skin = Build.Node<Image>(seat.transform, "Skin");
            seat.image_skin.gameObject.AddComponent<AsyncImageDownload>();
            seat.flag_vip = Build.Node(seat.transform, "Vip", false);
            seat.flag_offLine = Build.Node(seat.transform, "OffLine", false);
            seat.flag_speaking = Build.Node(seat.transform, "Speaking", false);
        }
    }

    static string Nick(int seat)
    {
        return Find("Seats/Seat" + seat + "/Name").GetComponent<Text>().text;
    }

    static string Msg(int code, string body, bool fromserver = true)
    {
        // Builds the JSON by hand and escapes quotes in the body, so a JSON body stays one string
        // field: Msg(202, "0") gives {"code":202,"body":"0","fromserver":true}.
        return "{\"code\":" + code + ",\"body\":\"" + body.Replace("\"", "\\\"") + "\",\"fromserver\":" + (fromserver ? "true" : "false") + "}";
    }

    static string Toast()
    {
        // Null while no toast has been shown in the scene.
        return GameObject.Find("Canvas/toast(Clone)")?.transform.Find("Text").GetComponent<Text>().text;
    }

    // Steps frames while real time passes (the master's timer and Delay run on other threads).
    static bool RealWait(Func<bool> done, double seconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Sleeps 10 ms and steps a frame on each pass, so callbacks posted back to this thread get
        // run. The final done() also counts a condition met just at the deadline.
        while (!done() && watch.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(10);
            Engine.Step(Dt);
        }
        return done();
    }

    // A room server the client is connected to, as in a room.
    static GameServer Room()
    {
        // Port 0 lets the server choose its ports; the chosen room port is given to NetManager
        // before connecting to room 3.
        GameServer server = new GameServer(Path.GetTempPath());
        server.Start(httpPort: 0, roomPort: 0);
        NetManager.roomServerPort = server.RoomPort;
        NetManager.Instance().userData.curRoomData.roomid = 3;
        NetManager.Instance().ConnectRoom();
        return server;
    }

    static bool Sent(GameServer server, string message, int times = 1)
    {
        // Counts log lines that end in a space plus the message, and passes only if exactly that
        // many match within 2 s.
        return RealWait(() => server.Log.FindAll(l => l.EndsWith(" " + message)).Count == times, 2);
    }

    [Fact]
    public void TutorialSeatsMeAtZeroAndShowsTheFirstGuidePage()
    {
        Setup(RunMode.Tutorial, 4);
        Game game = Load();
        // In the tutorial, exit, chat and both voice buttons are hidden, and only jump-guide
        // shows.
        Assert.False(game.btn_eixtGame.activeSelf || game.btn_showChat.activeSelf || game.btn_mic.activeSelf || game.btn_voice.activeSelf);
        Assert.True(game.btn_jumpGuid.activeSelf);
        // The sum is 0 only if the seat, guide index and guide step are all 0.
        Assert.Equal(0, game.meSeat + game.guideIndex + game.guideStep);
        Assert.Equal(new[] { "me", "机器人2号", "机器人3号", "机器人4号" }, new[] { Nick(0), Nick(1), Nick(2), Nick(3) });
        // page 0 of the guide data is recovered on a reset board and shows its first step
        Assert.True(game.guideView.activeSelf);
        Assert.Equal(new[] { "{\"page\":0}" }, game.recovered);
        Assert.Equal(1, game.resets);
        Assert.True(Find("Guide/Page0/Step0").activeSelf);
        Assert.False(Find("Guide/Page0/Step1").activeSelf || Find("Guide/Page1").activeSelf);
        // No single-game master is created in the tutorial.
        Assert.Null(game.master);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SingleGameSeatsMeAtRandomAndStartsTheMasterWithRobots()
    {
        Setup(RunMode.Single, 4);
        UnityEngine.Random.InitState(5);
        // The expected seat comes from System.Random seeded with 5, so this relies on the game's
        // pick after InitState(5) agreeing with it.
        int me = new System.Random(5).Next(0, 4);
        Game game = Load();
        Assert.Equal(me, game.meSeat);
        Assert.True(game.btn_eixtGame.activeSelf);
        Assert.False(game.btn_showChat.activeSelf || game.btn_mic.activeSelf || game.btn_voice.activeSelf);
        List<AlvaraBasePlayerBean> players = game.master.players;
        Assert.Equal(4, players.Count);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(i, players[i].seatNum);
            Assert.Equal(i != me, players[i].isrobot);
            // My player id is 7; each robot's player id equals its seat index.
            Assert.Equal(i == me ? 7 : i, players[i].playerId);
            Assert.Equal(i == me ? "me" : "机器人" + (i + 1) + "号", Nick(i));
        }
        Assert.Equal("http://cdn.example/skin/base.png", players[(me + 1) % 4].skinUrlList[0]);
        Assert.Equal(AlvaraBaseMaster.Mode_Single, game.master.mode);
        // a robot has no icon: nothing fails on it
        Assert.Empty(Engine.Exceptions);

        // the master's messages reach the game through its queue
        game.master.KickPlayer(1);
        game.master.ActionError(0);
        // 1.1 s lets the second message play after the first one's one-second hold.
        Engine.Run(1.1f);
        AlvaraBaseMessageBean kick = JsonUtility.FromJson<AlvaraBaseMessageBean>(game.acted[0]);
        AlvaraBaseMessageBean error = JsonUtility.FromJson<AlvaraBaseMessageBean>(game.acted[1]);
        // A kick arrives as code 130 and an action error as code 500, each with its argument as
        // the body.
        Assert.Equal(new object[] { 130, "1", 500, "0" }, new object[] { kick.code, kick.body, error.code, error.body });
    }

    [Fact]
    public void OnlineGameTakesVoiceSeatsAndSpeakingFromTheRoomWithChatAndShare()
    {
        Setup(RunMode.Online, 2, Member(8, 0, "ann"), Member(7, 1, "me"));
        // Only ann has a voice member id (3), so voice id 3 maps to seat 0 below.
        NetManager.Instance().userData.roomMemberDataList[0].voiceMemberID = 3;
        GVoiceController.Instance().Setup();
        // The mic is switched on before loading, so the mic button shows micOn while the speaker
        // shows voiceOff.
        GVoiceController.Instance().SwitchMic();
        Game game = Load();
        Assert.Equal(1, game.meSeat);
        Assert.Equal("ann", Nick(0));
        Assert.Equal("me", Nick(1));
        Assert.False(game.btn_eixtGame.activeSelf);
        // Two-player online games show surrender instead of exit.
        Assert.True(game.btn_surrenderGame.activeSelf);
        Assert.Same(micOn, game.btn_mic.GetComponent<Image>().sprite);
        Assert.Same(voiceOff, game.btn_voice.GetComponent<Image>().sprite);

        GCloudVoice.Engine.RaiseMemberVoice(new[] { 3, 1 });
        Engine.Step(Dt);
        Assert.True(Find("Seats/Seat0/Speaking").activeSelf);
        // Voice ids 3 and 1 are reported, but only id 3 belongs to a member, so only seat 0 is
        // marked as speaking.
        Assert.False(Find("Seats/Seat1/Speaking").activeSelf);

        // the mic and speaker buttons switch the voice and show it
        Click("Game/Btn_Mic");
        Click("Game/Btn_Voice");
        Assert.False(GVoiceController.Instance().GetMicStatus());
        Assert.Same(micOff, game.btn_mic.GetComponent<Image>().sprite);
        Assert.True(GVoiceController.Instance().GetSpeakerStatus());
        Assert.Same(voiceOn, game.btn_voice.GetComponent<Image>().sprite);
        // chat opens the chat dialog; sharing is not supported
        Click("Game/Btn_Chat");
        Assert.True(GameObject.Find("Canvas/ChatDlg").activeSelf);
        game.view_gameOver.SetActive(true);
        Click("Game/GameOver/Share");
        Assert.Equal("暂时不支持分享", Toast());
        Assert.Empty(Engine.Exceptions);

        Setup(RunMode.Online, 3, Member(8, 0, "ann"), Member(7, 1, "me"), Member(9, 2, "bob"));
        game = Load();
        // With three players the surrender button stays hidden.
        Assert.False(game.btn_surrenderGame.activeSelf);
        Assert.Equal("bob", Nick(2));
    }

    [Fact]
    public void WatchingForcesTheMicOffAndAReplayHidesTheButtonsAndExitsBack()
    {
        Setup(RunMode.Watch, 2, Member(8, 0, "ann"), Member(9, 1, "bob"));
        GVoiceController.Instance().Setup();
        GVoiceController.Instance().SwitchMic();
        Game game = Load();
        // Watching turns off a mic that was on before loading and disables its button.
        Assert.False(GVoiceController.Instance().GetMicStatus());
        Assert.Same(micOff, game.btn_mic.GetComponent<Image>().sprite);
        Assert.False(game.btn_mic.GetComponent<Button>().enabled);
        Assert.True(game.btn_eixtGame.activeSelf);
        // The user is not among the members, so the seat is -1.
        Assert.Equal(-1, game.meSeat);
        Assert.Equal("bob", Nick(1));
        // leaving while a backlog plays at 10x puts the speed back
        game.ReceiveMessage(Msg(203, "a"));
        game.ReceiveMessage(Msg(203, "b"));
        // The second 203 arrives while the first is still held, which puts the queue at 10x speed.
        Assert.Equal(10f, Time.timeScale);
        game.Btn_AlertExit_Sure_Click();
        Assert.Equal(1f, Time.timeScale);

        // a replay started in the hall, of a record whose first line is the room's members
        Setup(RunMode.Replay, 2);
        SceneManager.LoadScene("Hall");
        CommonFunc.StartReplay("[{\"userid\":8,\"seatNum\":0,\"nickName\":\"ann\",\"skinUrlList\":[\"\"]},{\"userid\":7,\"seatNum\":1,\"skinUrlList\":[\"\"]}]\n");
        game = Load();
        Assert.False(game.btn_eixtGame.activeSelf || game.btn_showChat.activeSelf || game.btn_mic.activeSelf || game.btn_voice.activeSelf);
        // In the replay record, user 7 sits at seat 1, so that becomes my seat.
        Assert.Equal(1, game.meSeat);
        Assert.Equal("ann", Nick(0));
        game.view_gameOver.SetActive(true);
        Click("Game/GameOver/Continue");
        Assert.Equal("Hall", Engine.ActiveScene);
        // Continuing a finished replay returns to the hall and leaves replay mode.
        Assert.False(CommonFunc.IsInReplayMode());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ServerMessagesQueueAndARecoverForMeRunsAtOnce()
    {
        Setup(RunMode.Replay, 2, Member(8, 0, "ann"), Member(7, 1, "me"));
        Game game = Load();
        game.ReceiveMessage("hello");
        game.ReceiveMessage(Msg(202, "0", false));
        game.ReceiveMessage(Msg(100, "{\"playerId\":8}"));
        // A non-JSON string, a message not from the server, and a recover for player 8 produce no
        // act and no recover.
        Assert.Empty(game.acted);
        Assert.Empty(game.recovered);

        string a = Msg(203, "a"), b = Msg(203, "b"), c = Msg(203, "c");
        game.ReceiveMessage(a);
        game.ReceiveMessage(b);
        game.ReceiveMessage(c);
        Assert.Equal(10f, Time.timeScale);
        game.ReceiveMessage(Msg(100, "{\"playerId\":7}"));
        // A recover for user 7 runs at once, even while "a" holds the queue and "b" and "c" wait.
        Assert.Equal(new[] { "{\"playerId\":7}" }, game.recovered);
        Assert.Equal(new[] { a }, game.acted);

        Engine.RunUntil(() => game.acted.Count == 3, 3f);
        // one second of game time each: the backlog plays at 10x, the last one at 1x
        Assert.Equal(new[] { a, b, c }, game.acted);
        Assert.Equal(new[] { 1f, 10f, 1f }, game.speeds);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TurnCountdownWarnsOnlyOnMyTurnAndCancelsAtZero()
    {
        Setup(RunMode.Replay, 2, Member(8, 0, "ann"), Member(7, 1, "me"));
        Game game = Load();
        // With 11 seconds the countdown reports 10 down to 0 after the turn message's one-second
        // hold.
        AlvaraBaseGameControl.timeout = 11;
        Seat other = Find("Seats/Seat0").GetComponent<Seat>(), mine = Find("Seats/Seat1").GetComponent<Seat>();
        int[] all = { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 };

        game.ReceiveMessage(Msg(202, "0"));
        Engine.Run(11.2f);
        Assert.Equal(all, other.seconds);
        // Another seat's turn counts down without a toast or a cancel.
        Assert.Null(Toast());
        Assert.Equal(0, game.cancels);

        game.ReceiveMessage(Msg(202, "1"));
        Engine.Run(1.1f);
        Assert.Equal("只剩10秒执行时间了!", Toast());
        Assert.Same(game.sound_timeAlert10, game.soundPlayer.player.clip);
        // On my turn, the 10-second warning shows as a toast and plays the 10-second clip.
        Assert.Equal(new[] { 10 }, mine.seconds);
        Engine.Run(5f);
        Assert.Equal("只剩5秒执行时间了!", Toast());
        Assert.Same(game.sound_timeAlert5, game.soundPlayer.player.clip);
        Engine.Run(6f);
        // Reaching zero on my turn cancels my action once.
        Assert.Equal(1, game.cancels);
        Assert.Equal(all, mine.seconds);
        Assert.Equal(all, other.seconds);
    }

    [Fact]
    public void ExitAndContinueOfTutorialAndSingleGames()
    {
        Setup(RunMode.Tutorial, 2);
        Load();
        // In the tutorial the jump-guide button opens the exit alert; cancel hides it again.
        Click("Game/Btn_JumpGuide");
        Click("Game/AlertExit/Cancel");
        Assert.False(Find("AlertExit").activeSelf);
        // Set to NeverSleep so the test can check that exiting puts the system setting back.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Click("Game/Btn_JumpGuide");
        Click("Game/AlertExit/Sure");
        Assert.Equal("Hall", Engine.ActiveScene);
        Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);

        Setup(RunMode.Single, 2);
        Game game = Load();
        Master first = game.master;
        game.view_gameOver.SetActive(true);
        Click("Game/GameOver/Continue");
        Assert.False(game.view_gameOver.activeSelf);
        // Continue in a single game hides game over, resets the game once and starts a new master
        // with both players.
        Assert.Equal(1, game.resets);
        Assert.Equal(2, game.master.players.Count);
        Assert.NotSame(first, game.master);
        Master second = game.master;
        Click("Game/Btn_Exit");
        Click("Game/AlertExit/Sure");
        // Exiting marks the current master needDestroy and returns to the hall.
        Assert.True(second.needDestroy);
        Assert.Equal("Hall", Engine.ActiveScene);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SurrenderAndLeavingGoThroughTheRoomAndANormalGameHasItsOwnAlerts()
    {
        Setup(RunMode.Online, 2, Member(8, 0, "ann"), Member(7, 1, "me"));
        GameServer server = Room();
        try
        {
            Game game = Load();
            Click("Game/Btn_Surrender");
            Click("Game/AlertSurrender/Cancel");
            Assert.False(game.alertView_surrender.activeSelf);
            Click("Game/Btn_Surrender");
            Click("Game/AlertSurrender/Sure");
            // Confirming surrender sends code 126 with my user id to the room server.
            Assert.True(Sent(server, "{\"code\":126,\"body\":\"7\"}"));
            // the game is over: continue finishes it
            game.view_gameOver.SetActive(true);
            Click("Game/GameOver/Continue");
            Assert.Equal("Hall", Engine.ActiveScene);

            // Builds a NormalGame by hand on the hall canvas; its confirmed surrender is the
            // second 126 in the log.
            NormalGame normal = Build.Node<NormalGame>(GameObject.Find("Canvas").transform, "Normal");
            Transform t = normal.transform;
            normal.soundPlayer = Sound(t);
            normal.btn_eixtGame = Build.Button(t, "Btn_Exit", normal.Btn_ExitGame_Click).gameObject;
            normal.btn_surrenderGame = Build.Button(t, "Btn_Surrender", normal.Btn_SurrenderGame_Click).gameObject;
            normal.alert_exit = Alert(t, "AlertExit", normal.Btn_AlertExit_Sure_Click, normal.Btn_AlertExit_Cancel_Click);
            normal.alert_surrender = Alert(t, "AlertSurrender", normal.Btn_AlertSurrender_Sure_Click, normal.Btn_AlertSurrender_Cancel_Click);
            Click("Normal/Btn_Surrender");
            Click("Normal/AlertSurrender/Cancel");
            Assert.False(normal.alert_surrender.activeSelf);
            Click("Normal/Btn_Surrender");
            Click("Normal/AlertSurrender/Sure");
            Assert.False(normal.alert_surrender.activeSelf);
            Assert.True(Sent(server, "{\"code\":126,\"body\":\"7\"}", 2));
            Click("Normal/Btn_Exit");
            Click("Normal/AlertExit/Cancel");
            Assert.False(normal.alert_exit.activeSelf);
            Click("Normal/Btn_Exit");
            Click("Normal/AlertExit/Sure");
            // The overridden exit confirmation loads the hall, so the Normal object no longer
            // exists.
            Assert.Null(GameObject.Find("Canvas/Normal"));

            // a watcher leaves the room
            Setup(RunMode.Watch, 2, Member(8, 0, "ann"), Member(9, 1, "bob"));
            // Setup replaced the user data, so the room id is set again before reconnecting.
            NetManager.Instance().userData.curRoomData.roomid = 3;
            NetManager.Instance().ConnectRoom();
            Load();
            Click("Game/Btn_Exit");
            Click("Game/AlertExit/Sure");
            // A watcher's exit sends code 102 with its user id and empties the member list.
            Assert.True(Sent(server, "{\"code\":102,\"body\":\"{\\\"userid\\\":7}\"}"));
            Assert.Empty(NetManager.Instance().userData.roomMemberDataList);
            Assert.Equal("Hall", Engine.ActiveScene);
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            // Runs even when an assertion fails, so the client is reset and the server stopped
            // before the next test.
            NetManager.Instance().ResetAllClient();
            server.Stop();
        }
    }

    [Fact]
    public void ASeatHeadOpensTheGiftDialogOnlineAndGiftsFlyToSeats()
    {
        Setup(RunMode.Online, 2, Member(8, 0, "ann"), Member(7, 1, "me"));
        Game game = Load();
        Transform panel = game.giftView.transform.GetChild(0);
        Find("Seats/Seat0/Head").GetComponent<Button>().onClick.Invoke();
        Assert.True(game.giftView.activeSelf);
        // The gift panel starts at x 646 and slides to 0 within 0.3 s.
        Assert.Equal(646f, panel.localPosition.x);
        Engine.Run(0.3f);
        Assert.Equal(0f, panel.localPosition.x);

        // my gift flies from its button to ann; a watcher's (no seat) from the watcher point to me
        game.PlaySendGift(new ReceiveGiftData { userid = 7, targetuserid = 8, giftid = 2 });
        Transform gift = GameObject.Find("Canvas/gift2(Clone)").transform;
        // My gift starts at the Gift2 node of the panel.
        Assert.Equal(panel.Find("Gift2").position, gift.position);
        game.PlayCatanGiftAnim(new ReceiveGiftData { userid = 9, targetuserid = 7, giftid = 1 });
        Transform gift1 = GameObject.Find("Canvas/gift1(Clone)").transform;
        // User 9 has no seat, so the gift starts at the watcher point.
        Assert.Equal(game.watcherPoint.transform.position, gift1.position);
        Engine.Run(1f);
        // After one second each gift has reached its target's seat.
        Assert.Equal(Find("Seats/Seat0").transform.position, gift.position);
        Assert.Equal(Find("Seats/Seat1").transform.position, gift1.position);
        Assert.Empty(Engine.Exceptions);

        // not online: no gift dialog
        Setup(RunMode.Single, 2, Member(8, 0, "ann"), Member(7, 1, "me"));
        game = Load();
        Find("Seats/Seat0/Head").GetComponent<Button>().onClick.Invoke();
        // Outside online mode, clicking a seat head leaves the gift dialog closed.
        Assert.False(game.giftView.activeSelf);
    }

    [Fact]
    public void MasterTimerAndDelayRunOnTheMainThreadUntilStoppedOrDestroyed()
    {
        Engine.Reset();
        // Capturing this thread's synchronization context lets the timer's callbacks come back to
        // the test thread.
        Master master = new Master { leftTime = 0, mainThreadSynContext = SynchronizationContext.Current };
        Master stopped = new Master { leftTime = 5, mainThreadSynContext = SynchronizationContext.Current };
        Master delayed = new Master(), destroyed = new Master();
        int ranOn = 0, destroyedRan = 0;
        delayed.Delay(1, () => ranOn = Environment.CurrentManagedThreadId);
        destroyed.Delay(1, () => destroyedRan++);
        // Destroying before the one-second delay fires keeps its action from ever running.
        destroyed.DestroyMater();
        master.StartTimer();
        stopped.StartTimer();
        // Within 0.9 s each timer has ticked once: 0 became -1 and 5 became 4.
        Assert.True(RealWait(() => master.leftTime == -1 && stopped.leftTime == 4, 0.9));
        stopped.StopTimer();
        Assert.Equal(0, master.autoActions);
        Assert.False(master.isTimeOut);
        Assert.True(RealWait(() => master.autoActions == 1, 1.5));
        Assert.Equal(0, master.leftTime);
        Assert.True(master.isTimeOut);
        // The master's auto action runs once, on the test thread, leaving leftTime 0 and isTimeOut
        // set.
        Assert.Equal(Environment.CurrentManagedThreadId, master.autoThread);
        // both timers stay stopped
        RealWait(() => false, 1.1);
        Assert.Equal(Environment.CurrentManagedThreadId, ranOn);
        Assert.Equal(0, destroyedRan);
        // Another 1.1 s changes nothing: the delayed action ran on this thread, the destroyed one
        // never ran, and both timers stay where they stopped.
        Assert.Equal(1, master.autoActions);
        Assert.Equal(4, stopped.leftTime);
        master.DestroyMater();
        stopped.DestroyMater();
        // Destroying a stopped master clears its timer.
        Assert.Null(stopped.timer);
    }

    [Fact]
    public void SeatShowsNameImagesAndFlagsRedrawingOnlyWhatChanged()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllBytes(Path.Combine(dir, "a.png"), new byte[] { 1, 2, 3 });
        GameServer server = new GameServer(dir);
        server.Start(httpPort: 0, roomPort: 0);
        try
        {
            RoomMemberData ann = Member(8, 0, "ann");
            // The icon and the skin share one URL on the local server, so each request appears in
            // its log.
            ann.iconUrl = ann.skinUrlList[0] = server.BaseUrl + "a.png";
            ann.isvip = ann.offLine = true;
            Setup(RunMode.Replay, 2, ann, Member(7, 1, "me"));
            Game game = Load();
            Engine.Run(0.2f);
            Seat seat = Find("Seats/Seat0").GetComponent<Seat>();
            Assert.Equal("ann", seat.label_nickname.text);
            Assert.NotNull(seat.image_headIcon.sprite);
            Assert.NotNull(seat.image_skin.sprite);
            // ann is VIP and offline, so both flags show on seat 0; seat 1 shows no VIP flag.
            Assert.True(seat.flag_vip.activeSelf && seat.flag_offLine.activeSelf);
            Assert.False(Find("Seats/Seat1/Vip").activeSelf);

            ann.isvip = ann.offLine = false;
            game.RefreshOnlineGamePlayers();
            Engine.Run(0.2f);
            Assert.False(seat.flag_vip.activeSelf || seat.flag_offLine.activeSelf);
            // After the refresh both flags are hidden, and the log still holds only the two first
            // requests, so images whose URLs did not change are not fetched again.
            Assert.Equal(new[] { "HTTP /a.png", "HTTP /a.png" }, server.Log);
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            server.Stop();
            // Removes the temporary image folder even when an assertion fails.
            Directory.Delete(dir, true);
        }
    }
}
