using System;
using System.Collections.Generic;
using System.Reflection;
using CatanIsland;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Make = Build; // Build.cs's helpers (inside this class the name Build is the scene builder)

// The "CatanIsland" scene and the Catan prefabs, built in code as the scene and prefab assets would hold them.
// Paths to click: Board/Pices/N (hex 0-18), Board/Builds/N (vertex 0-53), Board/Roads/N (road 0-71),
// Canvas/Buttons/Btn_*, Canvas/Top/Btn_*, Canvas/Players/N, and the Btn_* inside each dialog.
public static class CatanScene
{
    static readonly string[] ResourceNames = { "Wood", "Brick", "Sheep", "Rice", "Stone" };
    static readonly string[] ResourceLabels = { "木材", "砖头", "绵羊", "稻子", "石头", "沙漠" };
    static readonly float Dx = (float)Math.Sqrt(3); // distance between hex centres in a row (hex size 1)
    const int Gifts = 4;

    public static void Register()
    {
        Engine.RegisterScene("CatanIsland", Build);
        foreach (string name in new[] { "btnMicOn", "btnMicOff", "btnSpeakerOn", "btnSpeakerOff" })
        {
            Engine.RegisterResource("Prefabs/Catan/" + name, Engine.Prefab(name, root => root.AddComponent<SpriteRenderer>().sprite = Blank<Sprite>(name)));
        }
        // Gifts (GiftAnimUtil flies them) and the chat dialog (CommonFunc.ShowChatDlg).
        for (int i = 1; i <= Gifts; i++)
        {
            string name = "gift" + i;
            Engine.RegisterResource("Prefabs/Gift/" + name, Engine.Prefab(name, root =>
            {
                root.AddComponent<RectTransform>();
                root.AddComponent<Image>();
                AnimGiftEffect effect = root.AddComponent<AnimGiftEffect>();
                effect.startIcon = Blank<Sprite>(name + "Start");
                effect.endIcon = Blank<Sprite>(name + "End");
            }));
        }
        Engine.RegisterResource("Prefabs/Chat/ChatDlg", Engine.Prefab("ChatDlg", root =>
        {
            root.AddComponent<RectTransform>();
            Label(root.transform, "Title", "聊天", 0, 200);
            Button(root.transform, "Btn_Close", null, 300, 200);
        }));
    }

    static void Build()
    {
        Make.Camera();
        CanvasScaler bgScaler = Make.Node<CanvasScaler>(null, "Background");
        bgScaler.gameObject.AddComponent<Canvas>();
        MapScaler board = Make.Node<MapScaler>(null, "Board");
        GameObject canvas = Make.Node(null, "Canvas");
        canvas.AddComponent<Canvas>();
        CanvasScaler uiScaler = canvas.AddComponent<CanvasScaler>();
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        // The last root, so its Awake (InitGame) runs after the seats' and pieces'.
        GameObject control = Make.Node(null, "GameControl");
        GameControl gc = control.AddComponent<GameControl>();
        gc.mapScaler = board;
        gc.bgScaler = bgScaler;
        gc.uiScaler = uiScaler;

        BuildBoard(gc, board.transform);
        BuildSeats(gc, Node(canvas.transform, "Players", 0, 0).transform);
        BuildPrefabs(gc);
        BuildHud(gc, canvas.transform);
        gc.buyResourceControl = BuildBuyView(canvas.transform);
        gc.useCardControl = BuildUseCardView(canvas.transform);
        gc.chooseResourceControl = BuildChooseView(canvas.transform);
        BuildGameOver(gc, canvas.transform);

        // Sounds: every AudioClip field gets a blank clip named after it.
        List<AudioClip> clips = new List<AudioClip>();
        foreach (FieldInfo f in typeof(GameControl).GetFields())
        {
            if (f.FieldType == typeof(AudioClip))
            {
                AudioClip clip = Blank<AudioClip>(f.Name);
                f.SetValue(gc, clip);
                clips.Add(clip);
            }
        }
        GameObject audio = Make.Node(control.transform, "Audio");
        gc.audioPlayer = audio.AddComponent<AlvaraAudioPlayer>();
        gc.audioPlayer.player = audio.AddComponent<AudioSource>();
        gc.audioPlayer.sounds = clips.ToArray();
    }

    // The map in world units: hexes in rows of 3,4,5,4,3; vertices and roads numbered as MapPropertys numbers them
    // (by height top to bottom, then left to right), so positions agree with its tables.
    static void BuildBoard(GameControl gc, Transform board)
    {
        List<Vector3> hexes = new List<Vector3>();
        int[] rows = { 3, 4, 5, 4, 3 };
        for (int r = 0; r < rows.Length; r++)
        {
            for (int i = 0; i < rows[r]; i++)
            {
                hexes.Add(new Vector3((i - (rows[r] - 1) / 2f) * Dx, (2 - r) * 1.5f, 0));
            }
        }
        List<Vector3> corners = new List<Vector3>(), edges = new List<Vector3>();
        foreach (Vector3 h in hexes)
        {
            for (int k = 0; k < 6; k++)
            {
                Vector3 a = Corner(h, k), b = Corner(h, k + 1);
                corners.Add(a);
                edges.Add(new Vector3((a.x + b.x) / 2, (a.y + b.y) / 2, 0));
            }
        }
        List<Vector3> builds = TopDown(corners), roads = TopDown(edges);

        gc.ResourcesLayer = Pieces<PiceCoontrol>(board, "Pices", hexes);
        gc.NumsLayer = Node(board, "Nums", 0, -0.4f).transform;
        gc.ResourcesTagLayer = Tags(board, "PiceTags", "Pices", hexes);
        gc.BuildsLayer = Pieces<BuildControl>(board, "Builds", builds);
        gc.BuildsTagLayer = Tags(board, "BuildTags", "Builds", builds);
        gc.RoadsLayer = Pieces<RoadControl>(board, "Roads", roads);
        gc.RoadsTagLayer = Tags(board, "RoadTags", "Roads", roads);
        for (int i = 0; i < hexes.Count; i++)
        {
            Node(gc.NumsLayer, i.ToString(), hexes[i].x, hexes[i].y);
        }

        gc.RobberDefaultPosition = Node(board, "RobberDefault", 4 * Dx, 3).transform;
        gc.Robber = Node(board, "Robber", 4 * Dx, 3);
        gc.Robber.AddComponent<SpriteRenderer>();
        gc.flashing = Node(board, "Flashing", 0, 0, false);
        gc.dice1 = Dice(board, "Dice1", -1.5f);
        gc.dice2 = Dice(board, "Dice2", 1.5f);
    }

    static Vector3 Corner(Vector3 centre, int k)
    {
        double angle = Math.PI / 6 + k * Math.PI / 3;
        return new Vector3(centre.x + (float)Math.Cos(angle), centre.y + (float)Math.Sin(angle), 0);
    }

    // Distinct points, top to bottom and left to right.
    static List<Vector3> TopDown(List<Vector3> points)
    {
        SortedDictionary<(int, int), Vector3> unique = new SortedDictionary<(int, int), Vector3>();
        foreach (Vector3 p in points)
        {
            unique[(-(int)Math.Round(p.y * 100), (int)Math.Round(p.x * 100))] = p;
        }
        return new List<Vector3>(unique.Values);
    }

    // A layer of clickable board pieces named by index, each with its control and an EventTrigger; on the
    // Ignore Raycast layer (2) until the game highlights them (layer 0), as the game itself switches them.
    static Transform Pieces<T>(Transform board, string name, List<Vector3> at) where T : Component
    {
        Transform layer = Node(board, name, 0, 0).transform;
        for (int i = 0; i < at.Count; i++)
        {
            GameObject piece = Node(layer, i.ToString(), at[i].x, at[i].y);
            piece.layer = 2;
            piece.AddComponent<T>();
            piece.AddComponent<EventTrigger>();
        }
        return layer;
    }

    // Highlight marks (inactive until the game shows them); the label tells a person what to click.
    static Transform Tags(Transform board, string name, string pieces, List<Vector3> at)
    {
        Transform layer = Node(board, name, 0, 0).transform;
        for (int i = 0; i < at.Count; i++)
        {
            Text tag = Label(layer, i.ToString(), "click Board/" + pieces + "/" + i, at[i].x, at[i].y);
            tag.gameObject.AddComponent<ChooseTagControl>();
            tag.gameObject.SetActive(false);
        }
        return layer;
    }

    static CatanIalandDice Dice(Transform board, string name, float x)
    {
        GameObject go = Node(board, name, x, 0, false);
        go.AddComponent<SpriteRenderer>();
        CatanIalandDice dice = go.AddComponent<CatanIalandDice>();
        dice.faces = Sprites("dice", 1, 6);
        return dice;
    }

    // The four seats at the screen corners, with every part CatanPlayerControl holds.
    static void BuildSeats(GameControl gc, Transform players)
    {
        float[,] at = { { -560, -250 }, { -560, 250 }, { 560, 250 }, { 560, -250 } };
        for (int i = 0; i < 4; i++)
        {
            Transform t = Node(players, i.ToString(), at[i, 0], at[i, 1]).transform;
            t.gameObject.AddComponent<EventTrigger>();
            CatanPlayerControl pc = t.gameObject.AddComponent<CatanPlayerControl>();
            pc.headIconImage = Node<Image>(t, "Head", 0, 0);
            pc.headIconImage.gameObject.AddComponent<AsyncImageDownload>();
            pc.nicknameLabel = Label(t, "Name", "", 0, -60);
            pc.scoreLabel = Label(t, "Score", "得分 0", 90, 45);
            pc.resourceLabel = Label(t, "Resources", "资源 0", 90, 15);
            pc.roadCountLabel = Label(t, "RoadLength", "道路 0", 90, -15);
            pc.riderCountLabel = Label(t, "Knights", "侠客 0", 90, -45);
            pc.turnBg = Node(t, "TurnBg", 0, 0, false);
            pc.turnImage = Node<Image>(t, "TurnImage", 0, 60, false);
            Label(pc.turnImage.transform, "Text", "行动中", 0, 0);
            pc.timeView = Node(t, "Time", 0, 85, false);
            pc.vip = Flag(t, "Vip", "VIP", -45, 45);
            pc.onlineFlag = Flag(t, "Offline", "离线", 45, 45);
            pc.speakIcon = Flag(t, "Speak", "发言中", -45, -45);
            pc.skin = Node(t, "Skin", 0, 5).transform;
            pc.riderFlag = Node(t, "RiderFlag", 160, -45);
            pc.roadFlag = Node(t, "RoadFlag", 160, -15);
            pc.flag = Node(t, "Flag", 0, 10).transform;
            pc.dices = Node(t, "Dices", 0, 120).transform;
            pc.dice1 = Node(t, "Dice1", -25, 120).transform;
            pc.dice2 = Node(t, "Dice2", 25, 120).transform;
        }
        gc.PlayersLayer = players;
    }

    static GameObject Flag(Transform parent, string name, string text, float x, float y)
    {
        GameObject go = Node(parent, name, x, y, false);
        Label(go.transform, "Text", text, 0, 0);
        return go;
    }

    static void BuildPrefabs(GameControl gc)
    {
        gc.Prefabs_Resource = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            gc.Prefabs_Resource[i] = Piece(i < 5 ? ResourceNames[i] : "Desert", ResourceLabels[i]);
        }
        gc.Prefabs_Num = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            int n = i < 5 ? i + 2 : i + 3; // 2-6 then 8-12: ShowMap's index is n - 2 or n - 3
            gc.Prefabs_Num[i] = Piece("num" + n, n.ToString());
        }
        gc.Prefabs_Road = new GameObject[4];
        gc.Prefabs_Build1 = new GameObject[4];
        gc.Prefabs_Build2 = new GameObject[4];
        for (int s = 0; s < 4; s++)
        {
            gc.Prefabs_Road[s] = Piece("road" + s, (s + 1) + "号道路");
            gc.Prefabs_Build1[s] = Piece("village" + s, (s + 1) + "号村庄");
            gc.Prefabs_Build2[s] = Piece("city" + s, (s + 1) + "号城市");
        }
        gc.Prefabs_UIResource = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            gc.Prefabs_UIResource[i] = Engine.Prefab("ui" + ResourceNames[i], root => root.AddComponent<Image>());
        }
        gc.Prefabs_Score = Engine.Prefab("score", root => root.AddComponent<Text>());
        gc.Prefab_countNum = Engine.Prefab("countNum", root => root.AddComponent<Image>());
        gc.Prefab_timeNum = Engine.Prefab("timeNum", root => root.AddComponent<Image>());
        gc.Prefab_UseCard = Engine.Prefab("useCard", root =>
        {
            root.AddComponent<Image>();
            root.AddComponent<CardControl>();
        });
        gc.Prefab_SendCard = Engine.Prefab("sendCard", root => root.AddComponent<Image>());
        gc.Prefab_Skin = Engine.Prefab("skin", root =>
        {
            root.AddComponent<Image>();
            root.AddComponent<AsyncImageDownload>();
        });
        gc.countNums = Sprites("count", 0, 10);
        gc.timeNums = Sprites("time", 0, 10);
        gc.CardImgs = Sprites("card", 1, 9);
        gc.AIHead = Blank<Sprite>("AIHead");
    }

    // A board art prefab: a blank sprite, and a label so that `show` tells what lies on the board.
    static GameObject Piece(string name, string label)
    {
        return Engine.Prefab(name, root =>
        {
            root.AddComponent<SpriteRenderer>().sprite = Blank<Sprite>(name);
            root.AddComponent<Text>().text = label;
        });
    }

    // Buttons, labels, flags, toasts, confirm dialogs and the layers the game animates in.
    static void BuildHud(GameControl gc, Transform canvas)
    {
        gc.layer_activeShow = Node(canvas, "ActiveShow", 0, 0).transform;

        Transform mine = Node(canvas, "MyResources", -200, -330).transform;
        Text[] counts = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            counts[i] = Label(mine, ResourceNames[i], "0", i * 80, 0);
        }
        gc.woodLabel = counts[0];
        gc.brickLabel = counts[1];
        gc.sheepLabel = counts[2];
        gc.riceLabel = counts[3];
        gc.stoneLabel = counts[4];

        Transform stock = Node(canvas, "Stock", 300, -330).transform;
        gc.text_roadNum = Label(stock, "Roads", "15", 0, 0);
        gc.text_build1Num = Label(stock, "Villages", "5", 60, 0);
        gc.text_build2Num = Label(stock, "Cities", "4", 120, 0);
        gc.CardsNum = Label(canvas, "CardsNum", "25", 560, 0);

        Transform buttons = Node(canvas, "Buttons", 400, -250).transform;
        gc.Btn_build = Button(buttons, "Btn_build", gc.Btn_Build_Click, -300, 0);
        gc.Btn_road = Button(buttons, "Btn_road", gc.Btn_Road_Click, -200, 0);
        gc.Btn_levelUpBuild = Button(buttons, "Btn_levelUpBuild", gc.Btn_LevelUp_Click, -100, 0);
        gc.Btn_BuyCard = Button(buttons, "Btn_BuyCard", gc.Btn_BuyCard_Click, 0, 0);
        gc.Btn_Bank = Button(buttons, "Btn_Bank", gc.Btn_Bank_Click, 100, 0);
        gc.Btn_UseCards = Button(buttons, "Btn_UseCards", gc.Btn_UseCards_Click, 200, 0);
        gc.Btn_FinishAction = Button(buttons, "Btn_FinishAction", gc.Btn_FinishAction_Click, 300, 0);
        gc.Btn_Dice = Button(buttons, "Btn_Dice", gc.Btn_Dice_Click, 400, 0);
        // As while another player acts: nothing to build or buy, no dice, no bank, end turn shown but disabled.
        gc.Btn_build.interactable = false;
        gc.Btn_road.interactable = false;
        gc.Btn_levelUpBuild.interactable = false;
        gc.Btn_BuyCard.interactable = false;
        gc.Btn_Bank.interactable = false;
        gc.Btn_FinishAction.interactable = false;
        gc.Btn_Dice.interactable = false;
        gc.Btn_Dice.gameObject.SetActive(false);

        Transform top = Node(canvas, "Top", 0, 330).transform;
        gc.btn_exit = Button(top, "Btn_Exit", gc.Btn_ExitGame_Click, -600, 0).gameObject;
        gc.btn_surrender = Button(top, "Btn_Surrender", gc.Btn_SurrenderGame, -500, 0, false).gameObject;
        gc.btn_jump = Button(top, "Btn_Jump", gc.Btn_SureExit_Click, -400, 0, false).gameObject;
        gc.btn_chat = Button(top, "Btn_Chat", gc.OnClick_Chat, 400, 0).gameObject;
        gc.btn_speak = Button(top, "Btn_Speak", gc.Btn_begSpeak_click, 500, 0).gameObject;
        gc.btn_listen = Button(top, "Btn_Listen", gc.Btn_Listen_Click, 600, 0).gameObject;
        gc.btn_speak.AddComponent<Image>();
        gc.btn_listen.AddComponent<Image>();

        gc.view_Sure = Dialog(canvas, "Sure", "确定这样做吗?", gc.Btn_Sure_Click, gc.Btn_Cancel_Click);
        gc.view_SureExit = Dialog(canvas, "SureExit", "确定离开游戏吗?", gc.Btn_SureExit_Click, gc.Btn_CancelExit_Click);
        gc.view_SureSurrender = Dialog(canvas, "SureSurrender", "确定认输吗?", gc.Btn_SureSurrender_Click, gc.Btn_CancelSurrender_Click);

        gc.RoadFlagDefaultPosition = Node(canvas, "RoadFlagDefault", 560, 80).transform;
        gc.RoadFlag = Flag(canvas, "RoadFlag", "最长道路", 560, 80);
        gc.RiderFlag = Flag(canvas, "RiderFlag", "最多侠客", 560, 80);
        gc.watchPosition = Node(canvas, "WatchPosition", 0, 300);
        gc.view_sendGift = Node(canvas, "SendGift", 0, 0, false);
        GiftDlg gift = gc.view_sendGift.AddComponent<GiftDlg>();
        Transform giftPanel = Node(gc.view_sendGift.transform, "Panel", 0, 0).transform;
        for (int i = 1; i <= Gifts; i++)
        {
            int giftid = i;
            Button(giftPanel, "Gift" + giftid, () => gift.OnClick_Gift(giftid), (giftid - 2.5f) * 120, 0);
        }
        Button(giftPanel, "Btn_Close", gift.OnClick_Close, 300, 100);

        gc.guideView = Node(canvas, "Guide", 0, 0, false);
        string[] steps = { "点击掷骰子", "点击修路", "点击高亮的道路", "点击建造", "点击高亮的位置", "点击升级", "点击购买卡片" };
        for (int i = 0; i < steps.Length; i++)
        {
            Label(gc.guideView.transform, "Step" + i, steps[i], 0, 200).gameObject.SetActive(false);
        }

        gc.layer_adder = Node(canvas, "Adder", 0, 0);
        gc.toastView = Node(canvas, "ToastInfo", 0, 150, false);
        gc.text_toast = Label(gc.toastView.transform, "Text", "", 0, 0);
        gc.RobToast = Flag(canvas, "RobToast", "强盗出动!", 0, 100);
    }

    static GameObject Dialog(Transform canvas, string name, string text, UnityAction sure, UnityAction cancel)
    {
        GameObject view = Node(canvas, name, 0, 0, false);
        Label(view.transform, "Text", text, 0, 50);
        Button(view.transform, "Btn_Sure", sure, -100, -50);
        Button(view.transform, "Btn_Cancel", cancel, 100, -50);
        return view;
    }

    // The bank: Bank/<Resource> picks what to buy, Own/<Resource> what to pay with.
    static ViewBuyResourceControl BuildBuyView(Transform canvas)
    {
        ViewBuyResourceControl view = Node<ViewBuyResourceControl>(canvas, "BuyResource", 0, 0, false);
        Transform t = view.transform;
        Transform bank = Node(t, "Bank", 0, 150).transform, own = Node(t, "Own", 0, -150).transform;
        view.Btns = new List<GameObject>();
        view.Btn_Copys = new List<GameObject>();
        for (int i = 0; i < 5; i++)
        {
            int type = i + 1;
            view.Btns.Add(ResourceButton(bank, ResourceNames[i], "", (i - 2) * 120, 0, () => view.ResourceClick(type)));
            view.Btn_Copys.Add(ResourceButton(own, ResourceNames[i], "0", (i - 2) * 120, 0, () => view.ResourceCopyClick(type)));
        }
        view.img_bank = Node<Image>(t, "BankChoice", -150, 0, false);
        view.img_own = ResourceButton(t, "OwnChoice", "0", 150, 0, null, false).GetComponent<Image>();
        view.text_percent = Label(t, "Rate", "", 0, 0);
        // Port icons: 2:1 for each resource (ports 1-5), 3:1 (port 6), and the 4:1 that always shows.
        Transform ports = Node(t, "Ports", -450, 0).transform;
        string[] rates = { "木材 2:1", "砖头 2:1", "绵羊 2:1", "稻子 2:1", "石头 2:1", "3:1", "4:1" };
        view.chooseIcons = new List<GameObject>();
        for (int i = 0; i < rates.Length; i++)
        {
            view.chooseIcons.Add(Flag(ports, "Port" + (i + 1), rates[i], 0, 150 - i * 50));
        }
        view.chooseIcons[6].SetActive(true);
        view.Btn_Sure = Button(t, "Btn_Sure", view.Btn_sure_Click, 0, -280);
        view.Btn_Sure.interactable = false;
        Button(t, "Btn_Close", view.CloseView, 450, 280);
        return view;
    }

    // The card carousel: seven slots, slot 3 (the chosen card) in the middle and largest.
    static ViewUseCardControl BuildUseCardView(Transform canvas)
    {
        ViewUseCardControl view = Node<ViewUseCardControl>(canvas, "UseCard", 0, 0, false);
        Transform t = view.transform;
        view.showCardViews = new List<Transform>();
        view.showCardScales = new List<Vector3>();
        float[] scales = { 0.4f, 0.6f, 0.8f, 1f, 0.8f, 0.6f, 0.4f };
        for (int i = 0; i < scales.Length; i++)
        {
            view.showCardViews.Add(Node(t, "Slot" + i, (i - 3) * 150, 0).transform);
            view.showCardScales.Add(new Vector3(scales[i], scales[i], scales[i]));
        }
        view.Btn_Left = Button(t, "Btn_Left", view.Btn_Left_Click, -550, 0);
        view.Btn_Right = Button(t, "Btn_Right", view.Btn_Right_Click, 550, 0);
        view.Btn_Sure = Button(t, "Btn_Sure", view.Btn_sure_Click, 0, -250);
        view.Btn_Left.interactable = false;
        view.Btn_Sure.interactable = false;
        Button(t, "Btn_Close", view.CloseView, 550, 280);
        return view;
    }

    // Discard / monopoly / harvest: Hand/<Resource> picks a card, Chosen/<Resource> puts it back.
    static ViewChooseResourcesControl BuildChooseView(Transform canvas)
    {
        ViewChooseResourcesControl view = Node<ViewChooseResourcesControl>(canvas, "ChooseResource", 0, 0, false);
        Transform t = view.transform;
        view.titleView = Node(t, "Title", 0, 250).transform;
        string[] titles = { "弃牌", "垄断", "丰收" };
        for (int i = 0; i < titles.Length; i++)
        {
            Label(view.titleView, "Type" + (i + 1), titles[i], 0, 0).gameObject.SetActive(false);
        }
        view.text_info = Label(t, "Info", "", 0, 200);
        Transform hand = Node(t, "Hand", 0, -150).transform, chosen = Node(t, "Chosen", 0, 0).transform;
        view.Btns = new List<GameObject>();
        view.Btn_Copys = new List<GameObject>();
        for (int i = 0; i < 5; i++)
        {
            int type = i + 1;
            view.Btns.Add(ResourceButton(hand, ResourceNames[i], "0", (i - 2) * 120, 0, () => view.ResourceClick(type)));
            view.Btn_Copys.Add(ResourceButton(chosen, ResourceNames[i], "0", (i - 2) * 120, 0, () => view.ResourceCopyClick(type), false));
        }
        view.Btn_Sure = Button(t, "Btn_Sure", view.Btn_sure_Click, -100, -280);
        view.Btn_Sure.interactable = false;
        view.Btn_Cancel = Button(t, "Btn_Cancel", view.Btn_cancel_Click, 100, -280);
        return view;
    }

    // The results: five rows (the game fills up to five), rewards and the buttons.
    static void BuildGameOver(GameControl gc, Transform canvas)
    {
        gc.View_GameOver = Node(canvas, "GameOver", 0, 0, false);
        Transform t = gc.View_GameOver.transform;
        gc.text_useTime = Label(t, "UseTime", "", 0, 280);
        gc.skins = new List<Transform>();
        gc.nicknames = new List<Text>();
        gc.scoreBoxs = new List<GameObject>();
        gc.scores = new List<Text>();
        for (int i = 0; i < 5; i++)
        {
            Transform row = Node(t, "Row" + i, 0, 200 - i * 70).transform;
            gc.skins.Add(Node(row, "Skin", -250, 0).transform);
            gc.nicknames.Add(Label(row, "Name", "", -100, 0));
            GameObject box = Node(row, "ScoreBox", 100, 0);
            gc.scoreBoxs.Add(box);
            gc.scores.Add(Label(box.transform, "Score", "", 0, 0));
        }
        gc.text_exp = Label(t, "Exp", "", -200, -170);
        gc.text_gold = Label(t, "Gold", "", 0, -170);
        gc.text_fight = Label(t, "Fight", "", 200, -170);
        Button(t, "Btn_Continue", gc.Btn_Continue_Click, -200, -260);
        Button(t, "Btn_Exit", gc.Btn_SureExit_Click, 0, -260);
        Button(t, "Btn_Share", gc.Btn_Share_Click, 200, -260);
        gc.btn_zlbh = Button(t, "Btn_ZLBH", gc.Btn_ZLBH_Click, 400, -260, false).gameObject;
        gc.btn_zsjl = Button(t, "Btn_ZSJL", gc.Btn_ZSJL_Click, 400, -260, false).gameObject;
    }

    // A resource button as the views read it: Image (and Button) on itself, child 0 holds the
    // digit images, child 1 the count as text.
    static GameObject ResourceButton(Transform parent, string name, string count, float x, float y, UnityAction onClick, bool active = true)
    {
        GameObject go = Node(parent, name, x, y, active);
        go.AddComponent<Image>().sprite = Blank<Sprite>(name);
        if (onClick != null)
        {
            go.AddComponent<Button>().onClick.AddListener(onClick);
        }
        Make.Node(go.transform, "Num");
        Make.Label(go.transform, "Text", count);
        return go;
    }

    static GameObject Node(Transform parent, string name, float x, float y, bool active = true)
    {
        GameObject go = Make.Node(parent, name, active);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Node<T>(Transform parent, string name, float x, float y, bool active = true) where T : Component
    {
        return Node(parent, name, x, y, active).AddComponent<T>();
    }

    static Text Label(Transform parent, string name, string text, float x, float y)
    {
        Text label = Make.Label(parent, name, text);
        label.transform.localPosition = new Vector3(x, y, 0);
        return label;
    }

    static Button Button(Transform parent, string name, UnityAction onClick, float x, float y, bool active = true)
    {
        Button button = Make.Button(parent, name, onClick, active);
        button.transform.localPosition = new Vector3(x, y, 0);
        return button;
    }

    static Sprite[] Sprites(string prefix, int first, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = Blank<Sprite>(prefix + (first + i));
        }
        return sprites;
    }

    static T Blank<T>(string name) where T : UnityEngine.Object, new()
    {
        T asset = new T();
        asset.name = name;
        return asset;
    }
}
