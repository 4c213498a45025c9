using UnityEngine;
using UnityEngine.UI;
using Make = Build; // Build.cs's helpers (inside this class the name Build is the scene builder)

// The "Hall" scene, built in code as the scene asset would hold it: the Canvas children that HallDlg, CompetitionDlg,
// AchievementDlg, GlobalListener and HallFitScreen find by path, each button bound to the handler the scene binds,
// and the list cells (room, race, achievement) as prefabs for the pools. Canvas children in back-key order (see
// GlobalListener.CloseHallPanel: the last shown one is closed first); each dialog is one method.
// Paths to click: Canvas/Hall/Top/Button*, Canvas/Hall/RightSide/Button*, Canvas/Hall/ScrollView/Content/RoomItem,
// Canvas/HallBottom/Button*, Canvas/Room/ImageTop/Button*, Canvas/Room/Invite/..., Canvas/Competition/..., Canvas/Achievement/...,
// Canvas/BuyRoomCard/..., Canvas/NotEnoughGold/..., Canvas/GameOver/... Also the "Shop" and "Login" scenes (back-key paths).
public static class HallScene
{
    public const string RoomItemPrefab = "Prefabs/Hall/RoomItem";
    public const string RaceItemPrefab = "Prefabs/Hall/CompetitionItem";
    public const string AchievementItemPrefab = "Prefabs/Hall/AchievementItem";
    public const string InviteItemPrefab = "Prefabs/Hall/InvitePlayerItem";

    public static void Build()
    {
        RegisterCells();
        Make.Camera();
        Transform canvas = Make.Node<Canvas>(null, "Canvas").transform;
        Make.Node<Image>(canvas, "Background");
        BuildHall(canvas);
        BuildBottom(canvas);
        BuildRoom(canvas);
        Make.Node(canvas, "CreateRoom", false);
        BuildCompetition(canvas);
        BuildAchievement(canvas);
        BuildPersonal(canvas);
        BuildOtherPages(canvas);
        GameObject notification = Make.Node(canvas, "NotificationDlg", false);
        notification.tag = "popwindow";
        Make.Label(notification.transform, "Title", "公告");
        BuildBuyRoomCard(canvas);
        BuildNotEnoughGold(canvas);
        BuildGameOver(canvas);
        BuildLoading(canvas);
    }

    static void BuildHall(Transform canvas)
    {
        HallDlg hall = Make.Node<HallDlg>(canvas, "Hall");
        Transform top = Make.Node(hall.transform, "Top").transform;
        Make.Node<Image>(Make.Node(top, "ImageBG").transform, "ImageTitle");
        Make.Button(top, "ButtonReturn", hall.OnClick_ReturnNews);
        Make.Button(top, "ButtonRule", hall.OnClick_Rule);
        Make.Button(top, "ButtonShare", hall.OnClick_Share);
        Make.Button(top, "ButtonQuit", hall.OnClick_QuitGame);
        Make.Button(top, "ImageTrump", hall.OnClick_ImageTrump);
        Make.Button(top, "ButtonRoomCard", () => canvas.Find("BuyRoomCard").gameObject.SetActive(true));

        GameObject scroll = List(hall.transform, "ScrollView", RoomItemPrefab, 150);
        DragScrollView drag = scroll.AddComponent<DragScrollView>();
        drag._dragUpEndCallback.AddListener(hall.OnDragUpEnd);
        drag._dragDownEndCallback.AddListener(hall.OnDragDownEnd);
        Make.Set(hall, "scrollView", scroll);

        Transform right = Make.Node(hall.transform, "RightSide").transform;
        Make.Button(right, "ButtonAIGame", hall.OnClick_AIGame);
        Make.Button(right, "ButtonQuick", hall.OnClick_Quick);
        Make.Button(right, "ButtonCreateRoom", hall.OnClick_CreatRoom);
        Make.Button(right, "ButtonCompetition", hall.OnClick_Competition);
        Button bundle = Make.Button(right, "ButtonTestBundle", null);
        bundle.onClick.AddListener(bundle.gameObject.AddComponent<LoadAssetBundle>().OnClick_Test);

        Transform pwd = Make.Node(Make.Node(hall.transform, "AskInputPwd", false).transform, "ImageBG").transform;
        InputField input = Make.Node<InputField>(pwd, "InputField");
        input.textComponent = Make.Label(input.transform, "Text");
        Make.Button(pwd, "ButtonOK", hall.OnClick_EnterPwdRoom);
        Make.Button(pwd, "ButtonClose", hall.OnClick_CloseAskInputPwd);

        Transform ask = Make.Node(hall.transform, "AskReturnGame", false).transform;
        Make.Label(ask, "Text", "游戏还在进行中，是否返回游戏？");
        Make.Button(ask, "ButtonConfirm", hall.OnClick_ConfirmReturnGame);
        Make.Button(ask, "ButtonCancel", hall.OnClick_CancelReturnGame);

        Make.Set(hall, "confirmPrefab", ConfirmPrefab());
        Make.Set(hall, "updatePrefab", UpdatePrefab());
        Make.Set(hall, "ruleIntroducePrefab", RulePrefab());
    }

    static void BuildBottom(Transform canvas)
    {
        HallBottomDlg bottom = Make.Node<HallBottomDlg>(canvas, "HallBottom");
        Make.Button(bottom.transform, "ButtonHall", () => bottom.ShowingPage = HallPageEnum.hall);
        Make.Button(bottom.transform, "ButtonRank", () => bottom.ShowingPage = HallPageEnum.rank);
        Make.Button(bottom.transform, "ButtonPersonal", () => bottom.ShowingPage = HallPageEnum.personal);
        Make.Button(bottom.transform, "ButtonAchievement", bottom.OnClick_Achievement);
    }

    static void BuildRoom(Transform canvas)
    {
        RoomDlg room = Make.Node<RoomDlg>(canvas, "Room", false);
        Transform top = Make.Node(room.transform, "ImageTop").transform;
        Make.Label(top, "Title");
        Make.Button(top, "ButtonReturn", room.OnClick_Return);
        Make.Button(top, "ButtonInvite", () => BuildInvite(room.transform));
        Transform seats = Make.Node(room.transform, "PlayerInfoRoot").transform;
        for (int i = 0; i < 4; i++)
        {
            Make.Label(seats, i.ToString());
        }
        Transform voice = Make.Node(room.transform, "Voice").transform;
        Make.Label(voice, "Mic");
        Make.Label(voice, "Speaker");
    }

    static void BuildCompetition(Transform canvas)
    {
        CompetitionDlg dlg = Make.Node<CompetitionDlg>(canvas, "Competition", false);
        dlg.sprItemBg = new[] { Resources.Load<Sprite>("Competition/itemBg0"), Resources.Load<Sprite>("Competition/itemBg1") };
        Make.Button(Make.Node(dlg.transform, "ImageTitleBg").transform, "ButtonReturn", dlg.OnClick_Return);

        GameObject list = List(dlg.transform, "Loop Vertical Scroll Rect", RaceItemPrefab, 100);
        DragScrollView drag = list.AddComponent<DragScrollView>();
        drag._dragUpEndCallback.AddListener(dlg.OnDragUpEnd);
        drag._dragDownEndCallback.AddListener(dlg.OnDragDownEnd);

        GameObject schedule = Make.Node(dlg.transform, "Schedule", false);
        schedule.AddComponent<CompetitionScheduleDlg>();
        Make.Label(schedule.transform, "Text");
        Make.Set(dlg, "schedule", schedule);

        GameObject detail = Make.Node(dlg.transform, "Detail Scroll View", false);
        detail.AddComponent<CompetitionSubDetailDlg>();
        Make.Label(detail.transform, "Title");
        Make.Label(detail.transform, "Text");
        Make.Set(dlg, "detail", detail);

        GameObject ask = Make.Node(dlg.transform, "AskSignUp", false);
        Make.Label(ask.transform, "TextContent");
        Make.Button(ask.transform, "ButtonConfirm", dlg.OnClick_AskSignUpDlgConfirm);
        Make.Button(ask.transform, "ButtonCancel", dlg.OnClick_AskSignUpDlgCancel);
        Make.Set(dlg, "askSignUp", ask);
    }

    static void BuildAchievement(Transform canvas)
    {
        AchievementDlg dlg = Make.Node<AchievementDlg>(canvas, "Achievement", false);
        foreach (string sprite in new[] { "undraw", "drawn", "undone", "gold", "diamond", "meili", "honor" })
        {
            Make.Set(dlg, sprite, Resources.Load<Sprite>("Achievement/" + sprite));
        }
        Transform top = Make.Node(dlg.transform, "Top").transform;
        Make.Set(dlg, "total", Make.Label(top, "Total"));
        Make.Button(top, "ButtonReturn", dlg.OnClick_Return);
        List(Make.Node(dlg.transform, "ImageBg").transform, "Loop Vertical Scroll Rect", AchievementItemPrefab, 150);
    }

    // The personal page and the record page it leads to.
    static void BuildPersonal(Transform canvas)
    {
        PersonalDlg personal = Make.Node<PersonalDlg>(canvas, "Personal", false);
        Make.Node(personal.transform, "Top");
        Make.Node(personal.transform, "Scroll View");
        Make.Button(personal.transform, "ButtonReturn", personal.OnClick_Return);
        RecordInfoDlg record = Make.Node<RecordInfoDlg>(canvas, "RecordInfo", false);
        Make.Node(record.transform, "ImageBG");
        Make.Button(record.transform, "ButtonReturn", record.OnClick_Return);
    }

    // The other player's page and the rank page (opened by the bottom bar).
    static void BuildOtherPages(Transform canvas)
    {
        OtherPlayerDlg other = Make.Node<OtherPlayerDlg>(canvas, "OtherPlayer", false);
        Make.Button(other.transform, "ButtonReturn", other.OnClick_Return);
        RankDlg rank = Make.Node<RankDlg>(canvas, "Rank", false);
        Make.Button(Make.Node(rank.transform, "ImageTop").transform, "ButtonReturn", rank.OnClick_Return);
    }

    // The invite dialog, made when the room's invite button is pressed (it destroys itself when it closes), as the
    // room's last child (a pop-up). Its two tabs are one toggle group: turning one on turns the other off first.
    static void BuildInvite(Transform room)
    {
        InviteSubDlg dlg = Make.Node<InviteSubDlg>(room, "Invite");
        dlg.tag = "popwindow";
        Transform info = Make.Node(dlg.transform, "Info").transform;
        Transform tabs = Make.Node(info, "ToggleGroup").transform;
        Toggle friends = Make.Node<Toggle>(tabs, "Friends"), recent = Make.Node<Toggle>(tabs, "Recent");
        recent.isOn = false;
        Make.Label(friends.transform, "Label", "好友");
        Make.Label(recent.transform, "Label", "最近在线");
        friends.onValueChanged.AddListener(on => recent.isOn = recent.isOn && !on);
        recent.onValueChanged.AddListener(on => friends.isOn = friends.isOn && !on);
        friends.onValueChanged.AddListener(dlg.OnValueChanged);
        recent.onValueChanged.AddListener(dlg.OnValueChanged);
        List(info, "ScrollView", InviteItemPrefab, 100);
        Make.Button(dlg.transform, "ButtonInvite", dlg.OnClick_Invite);
        Make.Button(dlg.transform, "ButtonClose", dlg.OnClick_Close);
    }

    // Buy room cards, opened by the hall's room-card button; the quantity field shows the total as it changes.
    static void BuildBuyRoomCard(Transform canvas)
    {
        BuyRoomCardDlg dlg = Make.Node<BuyRoomCardDlg>(canvas, "BuyRoomCard", false);
        dlg.tag = "popwindow";
        Make.Set(dlg, "textDetail", Make.Label(dlg.transform, "Detail"));
        InputField input = Make.Node<InputField>(dlg.transform, "InputField");
        input.textComponent = Make.Label(input.transform, "Text");
        input.onValueChanged.AddListener(text => dlg.Refresh());
        Make.Set(dlg, "inputField", input);
        Make.Set(dlg, "textGold", Make.Label(dlg.transform, "Gold"));
        Make.Button(dlg.transform, "ButtonBuy", dlg.OnClick_Buy);
        Make.Button(dlg.transform, "ButtonAd", dlg.OnClick_PlayAd);
        Make.Button(dlg.transform, "ButtonClose", dlg.OnClick_Close);
    }

    // Not enough gold (a refused join opens it), and the diamond exchange its recharge button opens.
    static void BuildNotEnoughGold(Transform canvas)
    {
        NotEnoughGoldDlg dlg = Make.Node<NotEnoughGoldDlg>(canvas, "NotEnoughGold", false);
        dlg.tag = "popwindow";
        Make.Set(dlg, "textNeed", Make.Label(dlg.transform, "Need"));
        Button free = Make.Button(dlg.transform, "ButtonGetFree", dlg.OnClick_GetFree);
        Make.Set(dlg, "btnGetFree", free);
        Make.Set(dlg, "textGetFree", Make.Label(free.transform, "Text"));
        Make.Button(dlg.transform, "ButtonRecharge", dlg.OnClick_Recharge);
        Make.Button(dlg.transform, "ButtonAd", dlg.OnClick_PlayAd);
        Make.Button(dlg.transform, "ButtonClose", dlg.OnClick_Close);
        GameObject exchange = Make.Node(canvas, "ExchangeDiamond", false);
        exchange.tag = "popwindow";
        Make.Label(exchange.transform, "Title", "钻石兑换金币");
        Make.Button(exchange.transform, "ButtonClose", () => exchange.SetActive(false));
    }

    // The game over dialog of the games that call ShowDlg: four rows (Players/N) and the local player's gains.
    static void BuildGameOver(Transform canvas)
    {
        GameOverDlg dlg = Make.Node<GameOverDlg>(canvas, "GameOver", false);
        Transform players = Make.Node(dlg.transform, "Players").transform;
        Text[] nickname = new Text[4], score = new Text[4];
        Image[] skin = new Image[4], flagme = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            Transform row = Make.Node(players, i.ToString()).transform;
            skin[i] = Make.Node<Image>(row, "Skin");
            skin[i].gameObject.AddComponent<AsyncImageDownload>();
            nickname[i] = Make.Label(row, "Nickname");
            flagme[i] = Make.Node<Image>(row, "FlagMe");
            score[i] = Make.Label(Make.Node(row, "ScoreBg").transform, "Score");
        }
        Make.Set(dlg, "nickname", nickname);
        Make.Set(dlg, "score", score);
        Make.Set(dlg, "skin", skin);
        Make.Set(dlg, "flagme", flagme);
        foreach (string text in new[] { "textRound", "textExp", "textGold", "textStanding" })
        {
            Make.Set(dlg, text, Make.Label(dlg.transform, text.Substring(4)));
        }
        Make.Set(dlg, "btnDiamond", Make.Button(dlg.transform, "ButtonDiamond", dlg.OnClick_Diamond, false).gameObject);
        Make.Set(dlg, "btnProtect", Make.Button(dlg.transform, "ButtonProtect", dlg.OnClick_Protect, false).gameObject);
        Make.Button(dlg.transform, "ButtonContinue", dlg.OnClick_GameContinue);
        Make.Button(dlg.transform, "ButtonShare", dlg.OnClick_GameShared);
    }

    static void BuildLoading(Transform canvas)
    {
        LoadingDlg dlg = Make.Node<LoadingDlg>(canvas, "LoadingDlg", false);
        dlg.loadingImage = Make.Node<Image>(dlg.transform, "Image");
    }

    // The "Shop" scene: the shop page (the Canvas's first child) with a pop-up of its own, and a pop-up window.
    public static void BuildShop()
    {
        Make.Camera();
        Transform canvas = Make.Node<Canvas>(null, "Canvas").transform;
        ShopDlg shop = Make.Node<ShopDlg>(canvas, "Shop");
        Make.Button(Make.Node(shop.transform, "Top").transform, "ButtonReturn", shop.OnClick_Return);
        Make.Node(shop.transform, "Goods");
        Make.Node(shop.transform, "BuyConfirm", false).tag = "popwindow";
        Make.Node(canvas, "Tip", false).tag = "popwindow";
    }

    // The "Login" scene's roots (UIRootManager): the main panel, the reusable dialogs, the pop-up windows.
    public static void BuildLogin()
    {
        Engine.RegisterResource(UIRootManager.ConfirmDlgPrefab, ConfirmPrefab());
        Make.Camera();
        Transform canvas = Make.Node<Canvas>(null, "Canvas").transform;
        Make.Node(canvas, "MainPanel");
        Transform reUse = Make.Node(canvas, "ReUseUI").transform;
        string[] names = { "Login", "Register", "GameDetailsDlg", "SearchDlg", "SetupDlg", "RecommendRecord", "Friend", "Support" };
        System.Type[] types = { typeof(LoginDlg), typeof(RegisterDlg), typeof(GameDetailsDlg), typeof(SearchDlg), typeof(SetupDlg),
            typeof(RecommendRecordDlg), typeof(FriendDlg), typeof(SupportDlg) };
        for (int i = 0; i < names.Length; i++)
        {
            Make.Node(reUse, names[i], false).AddComponent(types[i]);
        }
        Make.Node(canvas, "PopWindow");
    }

    // A vertical loop list 1200 x 600 whose pooled cells are rowHeight high, started by InitOnStart.
    static GameObject List(Transform parent, string name, string prefab, float rowHeight)
    {
        GameObject go = Make.Node(parent, name);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1200, 600);
        GameObject content = Make.Node(go.transform, "Content");
        content.AddComponent<GridLayoutGroup>().cellSize = new Vector2(1200, rowHeight);
        LoopVerticalScrollRect rect = go.AddComponent<LoopVerticalScrollRect>();
        rect.content = (RectTransform)content.transform;
        rect.prefabSource = new LoopScrollPrefabSource { prefabName = prefab, poolSize = 5 };
        go.AddComponent<InitOnStart>();
        return go;
    }

    static void RegisterCells()
    {
        Engine.RegisterResource(RoomItemPrefab, Engine.Prefab("RoomItem", root =>
        {
            root.AddComponent<RectTransform>();
            RoomItem item = root.AddComponent<RoomItem>();
            root.AddComponent<Button>().onClick.AddListener(item.OnClick_Room);
            Make.Set(item, "title", Make.Label(root.transform, "Title"));
            Make.Set(item, "imageLock", Make.Node<Image>(root.transform, "ImageLock").gameObject);
        }));
        Engine.RegisterResource(RaceItemPrefab, Engine.Prefab("CompetitionItem", root =>
        {
            root.AddComponent<RectTransform>();
            CompetitionItem item = root.AddComponent<CompetitionItem>();
            Make.Set(item, "imageBg", root.AddComponent<Image>());
            Make.Set(item, "gameIcon", Make.Node<Image>(root.transform, "GameIcon"));
            foreach (string text in new[] { "title", "process", "stopTime", "myStatus", "myRow" })
            {
                Make.Set(item, text, Make.Label(root.transform, char.ToUpper(text[0]) + text.Substring(1)));
            }
            Make.Button(root.transform, "BtnDetail", item.OnClick_Detail);
            Make.Set(item, "btnSchedule", Make.Button(root.transform, "BtnSchedule", item.OnClick_Schedule).gameObject);
            Button action = Make.Button(root.transform, "BtnAction", item.OnClick_Action);
            Make.Set(item, "btnAction", action);
            Make.Set(item, "action", Make.Label(action.transform, "Text"));
        }));
        Engine.RegisterResource(InviteItemPrefab, Engine.Prefab("InvitePlayerItem", root =>
        {
            root.AddComponent<RectTransform>();
            InvitePlayerItemUI item = root.AddComponent<InvitePlayerItemUI>();
            root.AddComponent<AsyncImageDownload>();
            root.AddComponent<Toggle>().onValueChanged.AddListener(item.OnValueChange);
            Transform head = Make.Node(root.transform, "Head").transform;
            Make.Node<RectangleImage>(head, "Avatar");
            Make.Label(head, "Nickname");
        }));
        Engine.RegisterResource(AchievementItemPrefab, Engine.Prefab("AchievementItem", root =>
        {
            root.AddComponent<RectTransform>();
            AchievementItem item = root.AddComponent<AchievementItem>();
            Make.Set(item, "achName", Make.Label(root.transform, "Name"));
            Make.Set(item, "content", Make.Label(root.transform, "Content"));
            Make.Set(item, "icon", Make.Node<Image>(root.transform, "Icon"));
            Make.Set(item, "title", Make.Label(root.transform, "Reward"));
            Make.Set(item, "progress", Make.Label(root.transform, "Progress"));
            Make.Set(item, "progressBar", (RectTransform)Make.Node(root.transform, "ProgressBar").transform);
            Button get = Make.Button(root.transform, "BtnGet", item.OnClick_Get);
            Make.Set(item, "btn", get.transform.Find("Image").GetComponent<Image>());
        }));
    }

    // Dialogs the hall instantiates from its serialized prefabs.
    static GameObject ConfirmPrefab()
    {
        return Engine.Prefab("ConfirmDlg", root =>
        {
            root.AddComponent<RectTransform>();
            root.tag = "popwindow";
            ConfirmDlg dlg = root.AddComponent<ConfirmDlg>();
            Make.Label(root.transform, "Text");
            Make.Button(root.transform, "ButtonConfirm", dlg.OnClick_Confirm);
            Make.Button(root.transform, "ButtonCancel", dlg.OnClick_Cancel);
        });
    }

    static GameObject UpdatePrefab()
    {
        return Engine.Prefab("UpdateDlg", root =>
        {
            root.AddComponent<RectTransform>();
            root.tag = "popwindow";
            EncyclopediaDlg dlg = root.AddComponent<EncyclopediaDlg>();
            Make.Label(root.transform, "Text");
            Make.Button(root.transform, "ButtonClose", dlg.OnClick_Close);
        });
    }

    static GameObject RulePrefab()
    {
        return Engine.Prefab("RuleIntroduce", root =>
        {
            root.AddComponent<RectTransform>();
            WebViewDlg_New dlg = root.AddComponent<WebViewDlg_New>();
            Make.Label(root.transform, "Url");
            Make.Button(root.transform, "ButtonReturn", dlg.ReturnBtnClick);
        });
    }
}
