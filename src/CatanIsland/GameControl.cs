/*
 * Runs the board scene of a hex-map trading and building game as one part of a partial controller
 * class. Awake first fits the canvases, then InitGame collects the player, tile, building-spot and
 * road components from their layer children and links them through the index tables of
 * MapPropertys. Start then sets up buttons and voice for the chosen GameMode. Board clicks and the
 * confirm callbacks of the sub-views each build a PlayerActionBean, send it to the room as JSON in
 * Online mode and then apply it locally. Update counts down the turn timer, and the To*State
 * methods switch which action buttons are usable.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using AlvaraNetwork;
using static NetManager;
using LitJson;
using UnityEngine;

namespace CatanIsland
{
    public partial class GameControl : AlvaraGameControl
    {

        /// <summary>
        /// Start sets isOpen on this in every mode except Guide.
        /// </summary>
        public MapScaler mapScaler;
        public CanvasScaler bgScaler;
        public CanvasScaler uiScaler;
        /// <summary>
        /// InitGame pairs child i of each board layer with child i of its matching tag layer, so
        /// each tag layer needs at least as many children as its board layer, in the same order.
        /// </summary>
        public Transform ResourcesLayer;//资源生成层 
        public Transform NumsLayer;//数字牌层
        public Transform ResourcesTagLayer;//资源选择层
        public Transform BuildsLayer;//buildlayer
        public Transform BuildsTagLayer;
        public Transform RoadsLayer;
        public Transform RoadsTagLayer;
        public Transform PlayersLayer;//player生成层

        public GameObject[] Prefabs_Resource;//资源prefabs
        public GameObject[] Prefabs_Num;//num prefabs
        public GameObject[] Prefabs_Road;
        public GameObject[] Prefabs_Build1;//村庄 prefabs
        public GameObject[] Prefabs_Build2;//城市 prefabs
        public GameObject[] Prefabs_UIResource;//资源 prefabs
        public GameObject Prefabs_Score;
        public Sprite[] countNums;
        public GameObject Prefab_countNum;
        public Sprite[] timeNums;
        public GameObject Prefab_timeNum;

        public GameObject layer_adder;

        //操作按键
        public Button Btn_build;//建造建筑 
        public Button Btn_road;//建造道路
        public Button Btn_levelUpBuild;//升级建筑
        public Button Btn_BuyCard;//购买卡片
        public Button Btn_Bank;//银行兑换
        public Button Btn_UseCards;//使用卡片
        public Button Btn_FinishAction;//结束本回合
        public Button Btn_Dice;//掷骰子按钮

        public GameObject view_Sure;
        public GameObject view_SureExit;//确认离开
        public GameObject view_SureSurrender;

        public ViewBuyResourceControl buyResourceControl;//购买资源
        public ViewUseCardControl useCardControl;//使用卡片（传入位置）,关闭时回调useCardDone用透明砂子遮盖界面，播放使用卡牌动画
        public ViewChooseResourcesControl chooseResourceControl;//选择资源

        public Text woodLabel;//木材label
        public Text brickLabel;//砖头label
        public Text sheepLabel;//绵羊label
        public Text riceLabel;//稻子label
        public Text stoneLabel;//石头label


        public GameObject Robber;//强盗prefab
        public Transform RobberDefaultPosition;//强盗默认位置

        public GameObject RiderFlag;//骑士师道路旗帜（"持有数+骑士图片"）

        public GameObject RoadFlag;//“+2道路”旗帜物体
        public Transform RoadFlagDefaultPosition;//道路旗帜16.6-3


        public Text text_roadNum;
        public Text text_build1Num;
        public Text text_build2Num;

        public Text CardsNum;//卡牌数量显示
        public GameObject Prefab_UseCard; //可用卡片卡牌
        public GameObject Prefab_SendCard; //新发放卡片卡牌
        public Sprite[] CardImgs;

        public GameObject toastView;
        public Text text_toast;
        public GameObject RobToast;

        public CatanIalandDice dice1;
        public CatanIalandDice dice2;

        public GameObject btn_speak;
        public GameObject btn_listen;

        public GameObject view_sendGift;
        public GameObject watchPosition;//送礼目标点

        public GameObject btn_chat;
        public GameObject btn_exit;
        public GameObject btn_surrender;
        public GameObject btn_jump;

        public AlvaraAudioPlayer audioPlayer;

        public GameObject flashing;

        public Sprite AIHead;
        public AudioClip sound_btn;
        public AudioClip sound_gameStart;
        public AudioClip sound_btnExit;
        public AudioClip sound_useCards;
        public AudioClip sound_buyCreate;
        public AudioClip sound_buyCard;
        public AudioClip sound_createRoad;
        public AudioClip sound_createBuild;
        public AudioClip sound_levelUp;
        public AudioClip sound_yourTurn;
        public AudioClip sound_rob;
        public AudioClip sound_putRobor;
        public AudioClip sound_useRoadCard;
        public AudioClip sound_useLDCard;
        public AudioClip sound_useRidderCard;
        public AudioClip sound_win;
        public AudioClip sound_lose;
        public AudioClip sound_dicing;
        public AudioClip sound_sureExchange;
        public AudioClip sound_getResources;
        public AudioClip sound_sendResources;
        public AudioClip sound_addScore;
        public AudioClip sound_market;
        public AudioClip sound_alert;//倒计时警告声

        public GameObject View_GameOver;//游戏结束界面
        public Text text_useTime;//游戏耗时
        public List<Transform> skins;
        public List<Text> nicknames;
        public List<GameObject> scoreBoxs;//计分板位置
        public List<Text> scores;
        public Text text_exp;
        public Text text_gold;
        public Text text_fight;
        public GameObject Prefab_Skin;

        public GameObject btn_zlbh;
        public GameObject btn_zsjl;

        /// <summary>
        /// JudgeCanBuild reads this: 0 skips the road check, 2 requires an own road next to the
        /// spot, and any other value allows building without that check.
        /// </summary>
        private int gameInitState = 0;//0-初始阶段 1-优先阶段 2-正常阶段

        private long timeStamp;
        /// <summary>
        /// Reset to Idle when the own turn timer runs out in Update.
        /// </summary>
        private PlayerActionState actionState=PlayerActionState.Idle;//操作状态
        /// <summary>
        /// Holds the digit images of the turn timer; Update only redraws it when it is not null.
        /// </summary>
        private GameObject timeView;
        /// <summary>
        /// Card object shown while a card plays; the resource-choice callbacks destroy it once
        /// their animation ends.
        /// </summary>
        private GameObject usingCard;//正在使用的卡片
        /// <summary>
        /// Cleared together with actionState when the own turn times out.
        /// </summary>
        int roadCardNum = 0;
        private bool isDicing;//是否正在随机掷骰子
        [HideInInspector]
        public List<int> gameCards;//默认下标0 
        DateTime dateStart ;
        /// <summary>
        /// Seconds left in the current turn; any value above zero keeps the countdown in Update
        /// running.
        /// </summary>
        float timeNow = 0; 
        List<int> dropPlayerSeats;//本轮掉线的玩家

        /// <summary>
        /// Pending action built by a board click and shown through view_Sure; a later click
        /// replaces it with a new bean.
        /// </summary>
        PlayerActionBean actionBeanHold;

        /// <summary>
        /// Unity runs Awake before Start, so the board lists are already filled when Start runs the
        /// mode-specific setup.
        /// </summary>
        private void Awake()
        {
            FitCanvasScaler(bgScaler, true);
            FitCanvasScaler(uiScaler, true);
            FitSpecialPhoneForTransform(PlayersLayer);
            InitGame();
        }

        void Start()
        {
            // Cached in the inherited mode field so later code can read it without asking
            // GameSettingControl again.
            mode = GameSettingControl.Instance().mode;
            switch (GameSettingControl.Instance().mode)
            {
                case GameMode.Single:
                    // Single play has no chat or voice, so those buttons are hidden and the local
                    // game starts at once.
                    mapScaler.isOpen = true;
                    btn_chat.SetActive(false);
                    btn_speak.SetActive(false);
                    btn_listen.SetActive(false);
                    StartSingleGame();
                    break;
                case GameMode.Online:
                    // Registers RefreshSpeakerStatus as the voice callback, so speaker changes can
                    // update the player display.
                    GVoiceController.Instance().InitCallback(RefreshSpeakerStatus);
                    mapScaler.isOpen = true;
                    btn_exit.SetActive(false);
                    RefreshOnlineGamePlayers();
                    // The button sprite is taken from the SpriteRenderer of a prefab loaded by
                    // path, so those prefabs must exist under a Resources folder and carry a
                    // SpriteRenderer.
                    if (GVoiceController.Instance().GetMicStatus())
                    {
                        btn_speak.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnMicOn").GetComponent<SpriteRenderer>().sprite;
                    }
                    else
                    {
                        btn_speak.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnMicOff").GetComponent<SpriteRenderer>().sprite;
                    }
                    if (GVoiceController.Instance().GetSpeakerStatus())
                    {
                        btn_listen.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnSpeakerOn").GetComponent<SpriteRenderer>().sprite;
                    }
                    else
                    {
                        btn_listen.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnSpeakerOff").GetComponent<SpriteRenderer>().sprite;
                    }
                    break;
                // History playback hides every input button; nothing is started here beyond
                // refreshing the player display.
                case GameMode.History:
                    mapScaler.isOpen = true;
                    RefreshOnlineGamePlayers();
                    btn_exit.SetActive(false);
                    btn_chat.SetActive(false);
                    btn_speak.SetActive(false);
                    btn_listen.SetActive(false);
                    break;
                // Guide mode leaves mapScaler.isOpen unchanged, shows the skip button and hands
                // control to ShowGuide.
                case GameMode.Guide:
                    btn_exit.SetActive(false);
                    btn_jump.SetActive(true);
                    btn_chat.SetActive(false);
                    btn_speak.SetActive(false);
                    btn_listen.SetActive(false);
                    ShowGuide();
                    break;
            }
        }


        // Update is called once per frame
        void Update()
        {
            if (timeNow>0)
            {
                // Without player controls the timer has nothing to show, so it is stopped.
                if (playerControls==null)
                {
                    timeNow = 0;
                    return;
                }
                // Fires once, on the frame the timer crosses 5 seconds, and only on the own turn.
                // Example: timeNow 5.02 and deltaTime 0.03 give 4.99, so the check passes; on the
                // next frame timeNow is no longer above 5.
                if (timeNow >5 && timeNow - UnityEngine.Time.deltaTime <= 5 && turnSeat== meSeat)
                {
                    audioPlayer.playSound(sound_alert);
                    ShowToast("只剩5秒执行时间了!");
                }
                // Ceilings before and after the decrement show whether a whole second went by.
                // Example: 9.01 to 8.99 gives 10 and 9, so the display redraws to 9; 9.50 to 9.48
                // gives 10 and 10, so nothing is drawn.
                int iStart = (int)Math.Ceiling(timeNow);
                timeNow -= UnityEngine.Time.deltaTime;
                int iEnd = (int)Math.Ceiling(timeNow);
                if (iEnd!=iStart)
                {
                    if (timeView!=null)
                    {
                        ChangeTimeNum(iEnd);
                    }
                }
                // Clamps the timer at zero. On the own turn it also drops any half-done action and
                // locks the buttons; nothing is sent from here.
                if (timeNow <= 0)
                {
                    timeNow = 0;
                    if (turnSeat== meSeat)
                    {
                        actionState = PlayerActionState.Idle;
                        roadCardNum = 0;
                        ToOtherPlayerActionState();
                    }
                }
            }
        }

        /// <summary>
        /// Waiting on another player: dialogs and highlights are cleared, Finish is shown but
        /// disabled, the dice are hidden, and only card use stays enabled.
        /// </summary>
        private void ToOtherPlayerActionState()
        {
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();
            Btn_Bank.interactable = false;
            Btn_FinishAction.interactable = false;
            Btn_FinishAction.gameObject.SetActive(true);
            Btn_Dice.interactable = false;
            Btn_Dice.gameObject.SetActive(false);
            Btn_UseCards.interactable = true;
        }

        /// <summary>
        /// Start of the own turn, before rolling: the dice button is the only live action, and
        /// Finish is hidden so the roll cannot be skipped.
        /// </summary>
        private void ToDiceState()
        {
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();
            Btn_Bank.interactable = false;
            Btn_FinishAction.gameObject.SetActive(false);
            Btn_Dice.gameObject.SetActive(true);
            Btn_Dice.interactable = true;
            Btn_UseCards.interactable = false;
        }
        /// <summary>
        /// Locks all input while an animation such as a card use plays; the toast is hidden too.
        /// Callbacks then switch back with ToActionState.
        /// </summary>
        private void ToForbidActionState()
        {
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();
            Btn_Bank.interactable = false;
            Btn_FinishAction.gameObject.SetActive(true);
            Btn_FinishAction.interactable = false;
            Btn_Dice.gameObject.SetActive(false);
            Btn_UseCards.interactable = false;
            toastView.SetActive(false);
        }

        /// <summary>
        /// Main phase of the own turn: bank, finish and cards are enabled, then
        /// HighLightEnableActions marks the actions the player can afford.
        /// </summary>
        private void ToActionState()
        {
            // Each state switch first closes the same three sub-views, the confirmation and all
            // highlights, so no earlier selection survives into the new state.
            chooseResourceControl.CloseView();
            useCardControl.CloseView();
            buyResourceControl.CloseView();
            view_Sure.SetActive(false);
            CancelAllHighlight();
            Btn_Bank.interactable = true;
            Btn_FinishAction.gameObject.SetActive(true);
            Btn_FinishAction.interactable = true;
            Btn_Dice.gameObject.SetActive(false);
            Btn_UseCards.interactable = true;
           HighLightEnableActions();
        }

        /// <summary>
        /// Negative values are ignored, so a stale frame cannot draw a bad digit.
        /// </summary>
        private void ChangeTimeNum(int num)
        {
            if (num<0)
            {
                return;
            }
            // Destroy is deferred to the end of the frame, so looping by childCount is not
            // disturbed, and the new digits are added after the old ones.
            for (int i = 0; i < timeView.transform.childCount; i++)
            {
                Destroy(timeView.transform.GetChild(i).gameObject);
            }
            // Splits the number into tens and units. Example: 37 gives images for 3 and 7; 7 gives
            // a tens value of 0, so only one image is drawn.
            int a = 0;
            int b = 0;
            a = num / 10;
            b = num % 10;
            if (a > 0)
            {
                GameObject ga = Instantiate(Prefab_timeNum);
                ga.GetComponent<Image>().sprite = timeNums[a];
                ga.transform.SetParent(timeView.transform);
            }
            GameObject gb = Instantiate(Prefab_timeNum);
            gb.GetComponent<Image>().sprite = timeNums[b];
            gb.transform.SetParent(timeView.transform);
        }

        private void InitGame()
        {
            // Only the first playerNum seat objects are kept; the rest are destroyed, so
            // playerControls index equals seat number.
            for (int i = 0; i < PlayersLayer.childCount; i++)
            {
                Transform playerTransform = PlayersLayer.GetChild(i);
                CatanPlayerControl playerControl = playerTransform.GetComponent<CatanPlayerControl>();

                if (i< GameSettingControl.Instance().playerNum)
                {
                    playerControls.Add(playerControl);
                }
                else
                {
                    Destroy(playerTransform.gameObject);
                }
            }

            // Tile, building-spot and road lists below keep the child order of their layers, and
            // that order is what the MapPropertys tables and the network positions index into.
            List<GameObject> resourceTags = new List<GameObject>();
            for (int i = 0; i < ResourcesTagLayer.childCount; i++)
            {
                resourceTags.Add(ResourcesTagLayer.GetChild(i).gameObject);
            }
            for (int i = 0; i < ResourcesLayer.childCount; i++)
            {
                PiceCoontrol piceCoontrol = ResourcesLayer.GetChild(i).GetComponent<PiceCoontrol>();
                Pices.Add(ResourcesLayer.GetChild(i));
                piceCoontrol.HightlightTagControl = resourceTags[i].GetComponent<ChooseTagControl>();
                piceCoontrols.Add(piceCoontrol);
            }
            for (int i = 0; i < NumsLayer.childCount; i++)
            {
                Nums.Add(NumsLayer.GetChild(i));
            }
            List<GameObject> buildTags = new List<GameObject>();
            for (int i = 0; i < BuildsTagLayer.childCount; i++)
            {
                buildTags.Add(BuildsTagLayer.GetChild(i).gameObject);
            }
            for (int i = 0; i < BuildsLayer.childCount; i++)
            {
                BuildControl buildControl = BuildsLayer.GetChild(i).GetComponent<BuildControl>();
                buildControl.HightlightTagControl = buildTags[i].GetComponent<ChooseTagControl>();
                buildControls.Add(buildControl);
            }

            List<GameObject> roadTags = new List<GameObject>();
            for (int i = 0; i < RoadsTagLayer.childCount; i++)
            {
                roadTags.Add(RoadsTagLayer.GetChild(i).gameObject);
            }
            for (int i = 0; i < RoadsLayer.childCount; i++)
            {
                RoadControl roadControl = RoadsLayer.GetChild(i).GetComponent<RoadControl>();
                roadControl.HightlightTagControl = roadTags[i].GetComponent<ChooseTagControl>();
                roadControls.Add(roadControl);
            }

            // MapPropertys supplies index tables that tie tiles, building spots and roads
            // together. Each table is read by the index of the list being linked.
            MapPropertys mapProperty = new MapPropertys();
            //初始化资源牌的数据
            for (int i = 0; i < piceCoontrols.Count; i++)
            {
                // For tile i, the table lists the indices of the building spots around it.
                foreach (int item in mapProperty.buildsForPice[i])
                {
                    piceCoontrols[i].buildControls.Add(buildControls[item]);
                }
            }
            // For each building spot: neighbour spots, then surrounding tiles, then touching
            // roads, all as indices into the lists built above.
            for (int i = 0; i < buildControls.Count; i++)
            {
                foreach (int item in mapProperty.buildsForBuild[i])
                {
                    buildControls[i].buildControls.Add(buildControls[item]);
                }
                foreach (int item in mapProperty.picesForBuild[i])
                {
                    buildControls[i].piceCoontrols.Add(piceCoontrols[item]);
                }
                foreach (int item in mapProperty.roadsForBuild[i])
                {
                    buildControls[i].roadControls.Add(roadControls[item]);
                }
            }
            // Each road gets one building spot per end and the roads that meet it at each end.
            for (int i = 0; i < roadControls.Count; i++)
            {
                RoadControl roadControl = roadControls[i];
                roadControl.leftBuildControl = buildControls[mapProperty.buildForRoadLeft[i]];
                roadControl.rightBuildControl = buildControls[mapProperty.buildForRoadRight[i]];

                for (int j = 0; j < mapProperty.roadsForRoadLeft[i].Count; j++)
                {
                    roadControl.leftRoadControls.Add(roadControls[mapProperty.roadsForRoadLeft[i][j]]);
                }

                for (int j = 0; j < mapProperty.roadsForRoadRight[i].Count; j++)
                {
                    roadControl.rightRoadControls.Add(roadControls[mapProperty.roadsForRoadRight[i][j]]);
                }
                // Roads at the listed indices are drawn at -60 degrees and those in the next list
                // at 60; any other road keeps the rotateAngle it already has.
                if (i==0 || i == 2 || i == 4 || i == 10 || i == 12 || i == 14 || i == 16 || i == 23 || i == 25 || i == 27 || i == 29 || i == 31 || i == 40 || i == 42 || i == 44 || i == 46 || i == 48|| i == 55 || i == 57 || i == 59 || i == 61 || i == 67 || i == 69 || i == 71)
                {
                    roadControl.rotateAngle = -60;
                    continue;
                }
                if (i == 1 || i == 3 || i == 5 || i == 11 || i == 13 || i == 15 || i == 17 || i == 24 || i == 26 || i == 28 || i == 30 || i == 32 || i == 39 || i == 41 || i == 43 || i == 45 || i == 47 || i == 54 || i == 56 || i == 58 || i == 60 || i == 66 || i == 68 || i == 70 )
                {
                    roadControl.rotateAngle = 60;
                    continue;
                }

            }

            //--------------------初始化事件-------------------//
            foreach (CatanPlayerControl pc in playerControls)
            {
                EventTrigger trigger = pc.GetComponent<EventTrigger>();
                EventTrigger.Entry entry4 = new EventTrigger.Entry();
                entry4.eventID = EventTriggerType.Select;
                entry4.callback = new EventTrigger.TriggerEvent();
                entry4.callback.AddListener((arg0) => { pc.ClickPlayer(); });
                trigger.triggers.Add(entry4);

                pc.clickCallback = this.ClickPlayer;
            }
            foreach (PiceCoontrol pc in piceCoontrols)
            {
              
                EventTrigger trigger = pc.GetComponent<EventTrigger>();
                EventTrigger.Entry entry4 = new EventTrigger.Entry();
                entry4.eventID = EventTriggerType.Select;
                entry4.callback = new EventTrigger.TriggerEvent();
                entry4.callback.AddListener((arg0) => { pc.ClickPice(); });
                trigger.triggers.Add(entry4);

                pc.clickBuildCallback = this.ClickPice;
            }
            foreach (BuildControl buildControl in buildControls)
            {
              
                EventTrigger trigger = buildControl.GetComponent<EventTrigger>();
                EventTrigger.Entry entry4 = new EventTrigger.Entry();
                entry4.eventID = EventTriggerType.Select;
                entry4.callback = new EventTrigger.TriggerEvent();
                entry4.callback.AddListener((arg0) => { buildControl.ClickBuild(); });
                trigger.triggers.Add(entry4);

                buildControl.clickBuildCallback = this.ClickBuild;
            }
            foreach (RoadControl roadControl in roadControls)
            {
               
                EventTrigger trigger = roadControl.GetComponent<EventTrigger>();
                EventTrigger.Entry entry4 = new EventTrigger.Entry();
                entry4.eventID = EventTriggerType.Select;
                entry4.callback = new EventTrigger.TriggerEvent();
                entry4.callback.AddListener((arg0) => { roadControl.ClickRoad(); });
                trigger.triggers.Add(entry4);

                roadControl.clickRoadCallback = this.ClickRoad;
            }
            

            //--------------选择资源界面
            chooseResourceControl.sureBtnClickCallback = SureChooseResources;
            chooseResourceControl.gameControl = this;
            //--------------选择卡片界面
            useCardControl.sureBtnClickCallback = SureUseCard;
            useCardControl.gameControl = this;

            //--------------选择资源---购买资源界面
            buyResourceControl.sureBtnClickCallback = SureBuyResource;
            buyResourceControl.gameControl = this;
        }

        /// <summary>
        /// The position sent is the spot's index in buildControls, so the list order from InitGame
        /// defines what other clients see.
        /// </summary>
        private void ClickBuild(BuildControl buildControl)
        {
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.position = buildControls.IndexOf(buildControl);
            switch (buildControl.clickType)
            {
                case 1:
                    // In Guide mode only spot 28 is accepted, and the matching guide hint is
                    // hidden once it is clicked.
                    if (GameSettingControl.Instance().mode == GameMode.Guide)
                    {
                        if (buildControl != buildControls[28])
                        {
                            return;
                        }
                        guideView.transform.GetChild(4).gameObject.SetActive(false);
                    }
                    actionBeanHold.actionType = ActionTypeNo.BUILD;
                    break;
                case 2:
                    if (GameSettingControl.Instance().mode == GameMode.Guide)
                    {
                        if (buildControl != buildControls[28])
                        {
                            return;
                        }
                        guideView.transform.GetChild(4).gameObject.SetActive(false);
                    }
                    actionBeanHold.actionType = ActionTypeNo.LEVELUP;
                    break;
                // clickType 3 picks a building to rob from; the victim is read from the building's
                // seat, which therefore must be a valid index into playerControls.
                case 3:
                    actionBeanHold.actionType = ActionTypeNo.ROBE_MOVE_RESOURCE;
                    actionBeanHold.robPlayerSeat = buildControl.playerSeat;
                    actionBeanHold.robPlayerId = playerControls[buildControl.playerSeat].playerId;
                    break;
                default:
                    break;
            }

            // Nothing is sent yet; the action waits in actionBeanHold until the player confirms.
            view_Sure.SetActive(true);
        }


        /// <summary>
        /// In Guide mode only road 41 is accepted, and it hides guide hint 2.
        /// </summary>
        private void ClickRoad(RoadControl roadControl)
        {
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                if (roadControl != roadControls[41])
                {
                    return;
                }
                guideView.transform.GetChild(2).gameObject.SetActive(false);
            }
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.actionType = ActionTypeNo.ROAD;
            actionBeanHold.position = roadControls.IndexOf(roadControl);

            view_Sure.SetActive(true);
        }

        /// <summary>
        /// Tile click during the robber move; the tile index becomes the action position.
        /// </summary>
        private void ClickPice(PiceCoontrol piceControl)
        {
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.actionType = ActionTypeNo.ROBE_BUILD;
            actionBeanHold.position = piceCoontrols.IndexOf(piceControl);

            view_Sure.SetActive(true);
        }

        /// <summary>
        /// 确认购买
        /// </summary>
        /// <param name="buyResource"></param>
        /// <param name="payResources"></param>
        private void SureBuyResource(int buyResource, List<int> payResources)
        {
            audioPlayer.playSound(sound_sureExchange);
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.actionType = ActionTypeNo.BUY_RESOURCE;
            actionBeanHold.castoff = payResources;
            actionBeanHold.resource = new List<int>() { buyResource };
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                // Room message layout: "code" holds the sync code and "body" holds the bean
                // already turned into a JSON string, so the body is nested JSON text.
                Dictionary<string, object> action = new Dictionary<string, object>();
                action.Add("code", Contans.ROOM_SYN_MESSAGE);
                action.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(action));
            }
            // Applied locally in every mode; once the trade animation ends, highlights are
            // refreshed if it is still the own turn.
            PlayerBuyResource(meSeat, buyResource, payResources, () => {
                if (GameSettingControl.Instance().mode != GameMode.History)
                {
                    if (meSeat == turnSeat)
                    {
                        HighLightEnableActions();
                    }
                }
            });
        }


        /// <summary>
        /// 使用卡片
        /// </summary>
        /// <param name="cardIndex"></param>
        private void SureUseCard(int cardIndex)
        {
            // Input is locked before the card plays. UseCard gets no callback here, so the card's
            // own flow must restore the state.
            ToForbidActionState();

            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            actionBeanHold.actionType = ActionTypeNo.PROPERTY_CARD;
            actionBeanHold.cardIndex = cardIndex;
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                Dictionary<string, object> action = new Dictionary<string, object>();
                action.Add("code", Contans.ROOM_SYN_MESSAGE);
                action.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(action));
            }
            UseCard(meSeat, cardIndex, null);
        }

        /// <summary>
        /// 确认选择资源---根据 ChooseResources类型
        /// </summary>
        /// <param name="chooseType"></param>
        /// <param name="choosedesources"></param>
        private void SureChooseResources(int chooseType, List<int> choosedesources)
        {
            actionBeanHold = new PlayerActionBean();
            actionBeanHold.playerId = NetManager.Instance().userData.userid;
            // chooseType picks one of three choice flows; the action type codes 15, 14 and 13 are
            // sent as plain numbers.
            switch (chooseType)
            {
                // Type 1 drops the chosen resources. In Single mode the robber placement follows
                // right away, because no server drives the next step.
                case 1:
                    actionBeanHold.actionType = 15;
                    actionBeanHold.castoff = choosedesources;
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> action = new Dictionary<string, object>();
                        action.Add("code", Contans.ROOM_SYN_MESSAGE);
                        action.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(action));
                    }
                    ThePlayerDropResources(meSeat, choosedesources);
                    if (GameSettingControl.Instance().mode == GameMode.Single)
                    {
                        SingleGamePlaceRobber();
                    }
                    break;
                // Type 2 only uses the first chosen resource, so the list must hold at least one
                // item. The card object is removed and the action state restored once the
                // animation ends.
                case 2:
                    actionBeanHold.actionType = 14;
                    actionBeanHold.resource = choosedesources;
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> action = new Dictionary<string, object>();
                        action.Add("code", Contans.ROOM_SYN_MESSAGE);
                        action.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(action));
                    }
                    PlayerLDResources(meSeat, choosedesources[0], () => {
                        if (usingCard != null)
                        {
                            Destroy(usingCard);
                        }
                        if (GameSettingControl.Instance().mode != GameMode.History)
                        {
                            if (meSeat == turnSeat)
                            {
                                ToActionState();
                            }
                        }
                    });
                    break;
                case 3:
                    actionBeanHold.actionType = 13;
                    actionBeanHold.resource = choosedesources;
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        Dictionary<string, object> action = new Dictionary<string, object>();
                        action.Add("code", Contans.ROOM_SYN_MESSAGE);
                        action.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(action));
                    }
                    // Type 3 animates each resource flying from the screen point of the world
                    // origin, each starting 0.1 s after the one before. Only the last one carries
                    // the cleanup callback. Example: two resources start at 0 and 0.1 s, and the
                    // card is removed after the second.
                    for (int i = 0; i < choosedesources.Count; i++)
                    {
                        int item = choosedesources[i];
                        if (i == choosedesources.Count - 1)
                        {
                            SendResourceToPlayer(meSeat, item, Camera.main.WorldToScreenPoint(Vector3.zero), i * 0.1f, () => {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                                if (GameSettingControl.Instance().mode != GameMode.History)
                                {
                                    if (turnSeat == meSeat)
                                    {
                                        ToActionState();
                                    }

                                }
                            });
                        }
                        else
                        {
                            SendResourceToPlayer(meSeat, item, Camera.main.WorldToScreenPoint(Vector3.zero), i * 0.1f, null);
                        }
                    }
                    break;
                default:
                    break;
            }
           
        }

        /// <summary>
        /// 检查是否可造房子
        /// </summary>
        /// <param name="playerSeat"></param>
        /// <param name="buildControl"></param>
        /// <returns></returns>
        public bool JudgeCanBuild(int playerSeat, BuildControl buildControl)
        {
            if (buildControl.level != 0)
            {
                return false;
            }
            foreach (BuildControl item in buildControl.buildControls)
            {
                if (item.level != 0)
                {
                    return false;
                }
            }
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // State 0 returns true without any road check. State 2 needs a road of this seat among
            // the spot's roads. Any other state also reaches the final return true.
            switch (gameInitState)
            {
                case 0:
                    break;
                case 2:
                    foreach (RoadControl item in buildControl.roadControls)
                    {
                        if (item.playerSeat == playerSeat)
                        {
                            return true;
                        }
                    }
                    return false;
            }
            return true;
        
        }


    }

}
