/*
 * Runs a game scene for the run mode in the static mode field and leaves the game rules to
 * subclasses through abstract hooks. Start fits the canvas, then InitGame sets up the buttons, the
 * local seat meSeat and the seat views, and either starts the tutorial or a local game driven by
 * an AlvaraBaseMaster, or shows the room members. JSON messages enter through ReceiveMessage:
 * recovery messages act at once, and the rest are queued and played one at a time through
 * ActAMessage, with game time sped up while a backlog exists. Update counts down the turn timer,
 * which drives the time alerts and the automatic cancel.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class AlvaraBaseGameControl : MonoBehaviour
{
    public static string title;

    /// <summary>
    /// playerNum bounds the seats built by CreatePlayersData and the random seat in Single mode.
    /// </summary>
    public static int playerNum;

    public static int timeout;

    public const int SelfActionState_Wait = 0;

    public const int SelfActionState_Turn = 1;

    public CanvasScaler canvasScaler;

    public Transform canvasRootTransform;

    public GameObject btn_mic;

    public GameObject btn_voice;

    public Sprite sprite_micOn;

    public Sprite sprite_micOff;

    public Sprite sprite_voiceOn;

    public Sprite sprite_voiceOff;

    public Transform layer_activeShow;

    public GameObject giftView;

    public GameObject watcherPoint;

    public GameObject btn_showChat;

    public GameObject alertView_exit;

    public GameObject btn_eixtGame;

    public GameObject alertView_surrender;

    public GameObject btn_surrenderGame;

    public GameObject btn_jumpGuid;

    public GameObject view_gameOver;

    public AlvaraAudioPlayer soundPlayer;

    public AudioClip sound_normalBtn;

    public AudioClip sound_exit;

    public AudioClip sound_timeAlert5;

    public AudioClip sound_timeAlert10;

    /// <summary>
    /// Indexed by seat number, so every seatNum from room members or CreatePlayersData must be a
    /// valid index.
    /// </summary>
    public List<AlvaraBasePlayerControl> playerControls;

    [HideInInspector]
    public float timeLeft;

    [HideInInspector]
    public int turnSeat;

    public static RunMode mode = RunMode.None;

    [HideInInspector]
    public int meSeat = -1;

    /// <summary>
    /// Set only in Single mode, by StartSingleGame.
    /// </summary>
    private AlvaraBaseMaster master;

    /// <summary>
    /// First-in, first-out queue of non-recovery messages waiting for ActAMessage;
    /// currentMessageComplete is false while one is being played.
    /// </summary>
    private List<string> messagesHolder = new List<string>();

    private bool currentMessageComplete = true;

    [HideInInspector]
    public int selfActionState;

    public GameObject guideView;

    [HideInInspector]
    public string[] guideDatas;

    [HideInInspector]
    public int guideIndex;

    /// <summary>
    /// The guide page now shown; ChildGameObjec is the step shown inside it.
    /// </summary>
    [HideInInspector]
    public GameObject ParentGameObjec;

    [HideInInspector]
    public int guideStep;

    [HideInInspector]
    public GameObject ChildGameObjec;

    private GameObject toast;

    private Sequence toastSequence;

    public abstract void InitPlayerControls();

    public abstract AlvaraBaseMaster CreateSingleGameMaster();

    public abstract void ResetGame();

    public abstract void InitGuideData();

    /// <summary>
    /// Called by Update when time runs out on the local player's own turn.
    /// </summary>
    public abstract void CancelSelfAction();

    public abstract void RecoverGame(string body);

    /// <summary>
    /// Each call must eventually lead to CompleteMessage, usually through InvokeCompleteMessage, or
    /// the message queue stops.
    /// </summary>
    public abstract void ActAMessage(string message);

    /// <summary>
    /// The gift methods treat a returned Vector3.zero as no position.
    /// </summary>
    public abstract Vector3 GetAimPisitionFromUserId(int userId);

    public virtual void Start()
    {
        FitCanvasScaler(canvasScaler);
        FitFullScreen(canvasRootTransform);
        InitGame();
    }

    private void InitGame()
    {

        switch (mode)
        {
            // The tutorial always seats the user at 0, hides the exit button and shows
            // btn_jumpGuid.
            case RunMode.Tutorial:
                btn_eixtGame.SetActive(false);
                btn_jumpGuid.SetActive(true);

                btn_showChat.SetActive(false);
                btn_mic.SetActive(false);
                btn_voice.SetActive(false);

                meSeat = 0;
                // InitPlayerControls must run before CreatePlayersData, which writes into
                // playerControls by seat.
                InitPlayerControls();

                CreatePlayersData()[meSeat].playerId = -1000;
                CreatePlayersData()[meSeat].seatNum = 0;

                StartGuide();

                break;

            case RunMode.Single:
                btn_showChat.SetActive(false);
                btn_mic.SetActive(false);
                btn_voice.SetActive(false);

                // Random.Range with ints excludes the upper bound, so with playerNum 4 the seat is
                // 0 to 3.
                meSeat = UnityEngine.Random.Range(0, playerNum);
                InitPlayerControls();

                StartSingleGame();
                break;

            case RunMode.Online:
                btn_eixtGame.SetActive(false);

                // The mic and speaker sprites start out matching the voice controller's current
                // states.
                if (GVoiceController.Instance().GetMicStatus())
                {
                    btn_mic.GetComponent<Image>().sprite = sprite_micOn;
                }
                else
                {
                    btn_mic.GetComponent<Image>().sprite = sprite_micOff;
                }

                if (GVoiceController.Instance().GetSpeakerStatus())
                {
                    btn_voice.GetComponent<Image>().sprite = sprite_voiceOn;
                }
                else
                {
                    btn_voice.GetComponent<Image>().sprite = sprite_voiceOff;
                }

                // Surrender is offered only in two-player games.
                if (playerNum == 2)
                {
                    btn_surrenderGame.SetActive(true);
                }

                GVoiceController.Instance().InitCallback(RefreshSpeakerStatus);

                // meSeat becomes the seat of the first room member whose userid matches the
                // logged-in user.
                foreach (RoomMemberData member in NetManager.Instance().userData.roomMemberDataList)
                {
                    if (member.userid == NetManager.Instance().userData.userid)
                    {
                        meSeat = member.seatNum;
                        break;
                    }
                }

                InitPlayerControls();
                RefreshOnlineGamePlayers();

                break;

            case RunMode.Watch:
                btn_eixtGame.SetActive(true);

                // Watchers can't speak: an open mic is switched off and the mic button is
                // disabled, and the sprite shows off either way.
                if (GVoiceController.Instance().GetMicStatus())
                {
                    GVoiceController.Instance().SwitchMic();
                }

                btn_mic.GetComponent<Image>().sprite = sprite_micOff;
                btn_mic.GetComponent<Button>().enabled = false;

                InitPlayerControls();
                RefreshOnlineGamePlayers();
                break;

            // Replay finds the user's seat the way Online does but hides the chat and voice
            // controls.
            case RunMode.Replay:
                btn_eixtGame.SetActive(false);
                btn_showChat.SetActive(false);
                btn_mic.SetActive(false);
                btn_voice.SetActive(false);

                foreach (RoomMemberData member in NetManager.Instance().userData.roomMemberDataList)
                {
                    if (member.userid == NetManager.Instance().userData.userid)
                    {
                        meSeat = member.seatNum;
                        break;
                    }
                }

                InitPlayerControls();
                RefreshOnlineGamePlayers();
                break;
        }
    }

    public void RefreshOnlineGamePlayers()
    {
        // Copies each room member into a fresh bean and pushes it to the control at that member's
        // seat.
        foreach (RoomMemberData member in NetManager.Instance().userData.roomMemberDataList)
        {
            AlvaraBasePlayerBean playerBean = new AlvaraBasePlayerBean();
            playerBean.playerId = member.userid;
            playerBean.nickname = member.nickName;
            playerBean.iconUrl = member.iconUrl;
            playerBean.seatNum = member.seatNum;
            playerBean.offLine = member.offLine;
            playerBean.skinUrlList = member.skinUrlList;
            playerBean.isVip = member.isvip;
            RefreshPlayerControl(playerBean);
        }
    }

    private void RefreshPlayerControl(AlvaraBasePlayerBean playerData)
    {
        // The head-click callback is attached again on every refresh.
        playerControls[playerData.seatNum].callBack_ClickHead = ClickPlayerCallBack;
        playerControls[playerData.seatNum].RefreshPlayerInfo(playerData);
    }

    private List<AlvaraBasePlayerBean> CreatePlayersData()
    {
        // Each bean is pushed to its seat control as it is built, so calling this also refreshes
        // the views.
        List<AlvaraBasePlayerBean> list = new List<AlvaraBasePlayerBean>();
        for (int i = 0; i < playerNum; i++)
        {
            if (i == meSeat)
            {
                AlvaraBasePlayerBean playerBean = new AlvaraBasePlayerBean
                {
                    playerId = NetManager.Instance().userData.userid,
                    nickname = NetManager.Instance().userData.nickname,
                    seatNum = i,
                    isVip = NetManager.Instance().userData.isvip,
                    skinUrlList = NetManager.Instance().userData.wearedUrlList,
                    iconUrl = NetManager.Instance().userData.iconurl
                };
                RefreshPlayerControl(playerBean);
                list.Add(playerBean);
            }
            else
            {
                // Seats other than meSeat become robots. playerId is the seat index and the name
                // number is seat + 1, so seat 2 gets 3. The single skin URL satisfies
                // RefreshPlayerInfo's read of skinUrlList[0].
                AlvaraBasePlayerBean playerBean = new AlvaraBasePlayerBean
                {
                    isrobot = true,
                    playerId = i,
                    nickname = "机器人" + (i + 1) + "号",
                    seatNum = i,
                    skinUrlList = new List<string>
                    {
                        "http://cdn.example/skin/base.png"
                    }
                };
                RefreshPlayerControl(playerBean);
                list.Add(playerBean);
            }
        }
        return list;
    }

    private void StartSingleGame()
    {
        master = CreateSingleGameMaster();
        // The master's output goes straight back into ReceiveMessage, so local games reach
        // ActAMessage through the same queue as room messages.
        master.callback_SendMsg = ReceiveMessage;
        master.StartMaster(CreatePlayersData());
    }

    private void StartGuide()
    {
        // InitGuideData must run before ShowGuidePage, which indexes guideDatas.
        InitGuideData();
        guideView.SetActive(true);
        ShowGuidePage(0);
    }

    private void ShowGuidePage(int pageIndex)
    {
        // Each page starts from a reset game and then restores its scene from guideDatas through
        // RecoverGame.
        ResetGame();
        if (ParentGameObjec != null)
        {
            ParentGameObjec.SetActive(false);
        }
        // Page N is guideView's child N; the previous page is hidden first so only one page shows.
        ParentGameObjec = guideView.transform.GetChild(pageIndex).gameObject;
        ParentGameObjec.SetActive(true);
        guideIndex = pageIndex;
        ShowGuideSence(guideDatas[pageIndex]);
        ShowGuideStep(0);
    }

    private void ShowGuideSence(string data)
    {
        RecoverGame(data);
    }

    private void ShowGuideStep(int stepIndex)
    {
        if (ChildGameObjec != null)
        {
            ChildGameObjec.SetActive(false);
        }
        // The previous step is hidden before the bounds check, so an index past the last child
        // leaves no step visible.
        if (stepIndex >= ParentGameObjec.transform.childCount)
        {
            return;
        }
        ChildGameObjec = ParentGameObjec.transform.GetChild(stepIndex).gameObject;
        ChildGameObjec.SetActive(true);
        guideStep = stepIndex;
    }

    public virtual void Update()
    {
        if (timeLeft > 0f)
        {
            // Each alert fires only in the frame that crosses its threshold. With timeLeft 10.02
            // and deltaTime 0.033 the next value is 9.987, so the 10-second alert plays once.
            if (timeLeft > 10f && timeLeft - Time.deltaTime <= 10f)
            {
                if (turnSeat == meSeat)
                {
                    soundPlayer.playSound(sound_timeAlert10);
                    ShowToast("只剩10秒执行时间了!");
                }
            }
            else if (timeLeft > 5f && timeLeft - Time.deltaTime <= 5f && turnSeat == meSeat)
            {
                soundPlayer.playSound(sound_timeAlert5);
                ShowToast("只剩5秒执行时间了!");
            }
            // The shown second is the ceiling of timeLeft and is pushed only when it changes; 5.01
            // dropping to 4.98 turns 6 into 5.
            int lastSecond = (int)Math.Ceiling(timeLeft);
            timeLeft -= Time.deltaTime;
            int second = (int)Math.Ceiling(timeLeft);
            if (second != lastSecond)
            {
                RefreshPlayerActionTime(second);
            }
            // On the last frame timeLeft can go slightly negative, for example -0.02, which shows
            // as 0. It is then clamped to 0, which also ends the countdown.
            if (timeLeft <= 0f)
            {

                timeLeft = 0f;
                // Timeouts on other seats do nothing here.
                if (turnSeat == meSeat)
                {
                    CancelSelfAction();
                }
            }
        }
    }

    private void RefreshPlayerActionTime(int second)
    {
        playerControls[turnSeat].RefreshPlayerActionTime(second);
    }

    public void Btn_ExitGame_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        alertView_exit.SetActive(true);
    }

    public void Btn_AlertExit_Cancel_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        alertView_exit.SetActive(false);
    }

    public void Btn_AlertExit_Sure_Click()
    {
        soundPlayer.playSound(sound_exit);
        alertView_exit.SetActive(false);
        // Time.timeScale is global and lasts across scene loads, so the queue's speed-up must be
        // undone before leaving.
        ResetMessagesHolder();
        // Hands screen sleep back to the OS before leaving.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        switch (mode)
        {
            case RunMode.Tutorial:
                SceneManager.LoadScene("Hall");
                break;

            case RunMode.Single:
                // DestroyMater stops the master's timer and makes pending Delay actions do nothing
                // before the scene changes.
                if (master != null)
                {
                    master.DestroyMater();
                    master = null;
                }
                SceneManager.LoadScene("Hall");
                break;

            case RunMode.Online:
                CommonFunc.FinishGame();
                break;

            case RunMode.Watch:
                // Watchers leave the room before finishing.
                NetManager.Instance().RequestLeaveRoom();
                CommonFunc.FinishGame();
                break;

            case RunMode.Replay:
                CommonFunc.ReturnSceneFromReplay();
                break;
        }
    }

    public void Btn_SurrenderGame_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        alertView_surrender.SetActive(true);
    }

    public void Btn_AlertSurrender_Cancel_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        alertView_surrender.SetActive(false);
    }

    public void Btn_AlertSurrender_Sure_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        alertView_surrender.SetActive(false);
        // The request is JSON with code 126 and the user's id as text, sent through the room
        // channel; nothing local changes here.
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("code", 126);
        dictionary.Add("body", NetManager.Instance().userData.userid.ToString());
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dictionary));
    }

    public void Btn_Chat_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        CommonFunc.ShowChatDlg(CommonFunc.GetChatParentPathInScene());
    }

    public void Btn_Continue_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        // Only Single mode restarts in place, with a reset game and a new master; every other mode
        // exits as the exit dialog would.
        switch (mode)
        {
            case RunMode.Single:
                view_gameOver.SetActive(false);
                ResetGame();
                StartSingleGame();
                break;

            default:
                Btn_AlertExit_Sure_Click();
                break;
        }
    }

    public void Btn_Share_Click()
    {
        soundPlayer.playSound(sound_normalBtn);
        CommonFunc.ShowMessage("暂时不支持分享");
    }

    public void ReceiveMessage(string message)
    {
        Debug.Log("=============>" + message);
        // A quick brace check rejects non-JSON text before JsonUtility parses it.
        if (!message.StartsWith("{", StringComparison.Ordinal) || !message.EndsWith("}", StringComparison.Ordinal))
        {
            return;
        }
        AlvaraBaseMessageBean messageBean = JsonUtility.FromJson<AlvaraBaseMessageBean>(message);
        if (messageBean == null)
        {
            return;
        }
        // Only messages flagged fromserver are handled; the master's messages set this flag too.
        if (!messageBean.fromserver)
        {
            return;
        }
        int code = messageBean.code;
        // Every code other than 100 is queued for ActAMessage in arrival order.
        if (code != 100)
        {
            HoldAMessage(message);
            return;
        }
        string body = messageBean.body;
        AlvaraBaseRecoverBean recoverBean = JsonUtility.FromJson<AlvaraBaseRecoverBean>(body);
        // Code 100 bodies are recovery data and skip the queue, but are applied only when their
        // playerId is the current user.
        if (recoverBean.playerId == NetManager.Instance().userData.userid)
        {
            RecoverGame(body);
        }
    }

    private void HoldAMessage(string message)
    {
        messagesHolder.Add(message);
        // A message starts the queue only when nothing is playing and it is the only entry.
        // Otherwise a backlog exists and game time runs at 10x, so a message arriving
        // mid-animation speeds up the current one.
        if (currentMessageComplete && messagesHolder.Count == 1)
        {
            StartCoroutine(CompleteAMessage());
        }
        else
        {
            Time.timeScale = 10f;
        }
    }

    public IEnumerator CompleteAMessage()
    {
        if (messagesHolder.Count > 0)
        {
            // The flag goes false before acting, so HoldAMessage queues new messages instead of
            // starting a second coroutine.
            currentMessageComplete = false;
            string message = messagesHolder[0];
            messagesHolder.RemoveAt(0);
            ActAMessage(message);
        }
        // Checks every frame until CompleteMessage sets the flag; if ActAMessage never triggers
        // it, the queue stays stuck.
        yield return new WaitUntil(() => currentMessageComplete);
        if (messagesHolder.Count > 0)
        {
            // Speed drops back to 1x when one message is left, so the last message of a backlog
            // plays at normal speed. The next message runs in a new coroutine.
            if (messagesHolder.Count == 1)
            {
                Time.timeScale = 1f;
            }
            StartCoroutine(CompleteAMessage());
        }
    }

    public void InvokeCompleteMessage(float afterTime)
    {
        // Invoke uses scaled time, so during a 10x backlog an afterTime of 1 completes after about
        // 0.1 s of real time.
        Invoke("CompleteMessage", afterTime);
    }

    private void CompleteMessage()
    {
        currentMessageComplete = true;
    }

    /// <summary>
    /// Drops queued messages, unblocks the queue and puts the backlog's 10x speed back to 1x.
    /// </summary>
    public void ResetMessagesHolder()
    {
        currentMessageComplete = true;
        Time.timeScale = 1f;
        messagesHolder = new List<string>();
    }

    private void RefreshSpeakerStatus()
    {
        foreach (RoomMemberData member in NetManager.Instance().userData.roomMemberDataList)
        {
            // Each member's speakStatus drives the speaking flag of the control at that member's
            // seat.
            playerControls[member.seatNum].flag_speaking.SetActive(member.speakStatus);
        }
    }

    public void Btn_begSpeak_click()
    {
        // SwitchMic returns the new mic state, which picks the sprite.
        if (GVoiceController.Instance().SwitchMic())
        {
            btn_mic.GetComponent<Image>().sprite = sprite_micOn;
        }
        else
        {
            btn_mic.GetComponent<Image>().sprite = sprite_micOff;
        }
    }

    public void Btn_Listen_Click()
    {
        if (GVoiceController.Instance().SwitchSpeaker())
        {
            btn_voice.GetComponent<Image>().sprite = sprite_voiceOn;
        }
        else
        {
            btn_voice.GetComponent<Image>().sprite = sprite_voiceOff;
        }
    }

    private void ClickPlayerCallBack(int playerId)
    {
        // The gift dialog opens only when the system config allows it and the game is online.
        if (!NetManager.Instance().systemConfigData.isOpenGame)
        {
            return;
        }

        if (mode != RunMode.Online)
        {
            return;
        }
        GiftDlg giftDlg = giftView.GetComponent<GiftDlg>();
        if (giftDlg != null)
        {
            giftDlg.ShowDialogGift(playerId);
        }

        // giftView's first child is moved 646 units right and tweened back to its starting spot
        // over 0.2 s, so it slides in from the right.
        Transform popoRect = giftView.transform.GetChild(0);
        Vector3 localPosition = popoRect.transform.localPosition;
        Vector3 endPos = localPosition;
        localPosition.x += 646f;
        popoRect.transform.localPosition = localPosition;
        popoRect.transform.DOLocalMove(endPos, 0.2f);
    }

    public void PlaySendGift(ReceiveGiftData receiveGiftData)
    {
        if (giftView.activeInHierarchy)
        {
            GiftDlg giftDlg = giftView.GetComponent<GiftDlg>();
            if (giftDlg != null)
            {
                Vector3 targetPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
                // Vector3.zero means the target has no position, so no animation is played.
                if (targetPosition != Vector3.zero)
                {
                    giftDlg.StartCatanSendGiftAnim(targetPosition, receiveGiftData.giftid);
                }
            }
        }
    }

    public void PlayCatanGiftAnim(ReceiveGiftData receiveGiftData)
    {
        Vector3 senderPosition = GetAimPisitionFromUserId(receiveGiftData.userid);
        Vector3 targetPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
        // With both ends known, the gift flies from sender to target. With only the target known,
        // it starts at watcherPoint. With the target unknown, nothing plays.
        if (senderPosition != Vector3.zero && targetPosition != Vector3.zero)
        {
            GiftAnimUtil.Instance().PlayReceiveGiftAnim(senderPosition, targetPosition, receiveGiftData.giftid);
        }
        if (senderPosition == Vector3.zero && targetPosition != Vector3.zero)
        {
            GiftAnimUtil.Instance().PlayReceiveGiftAnim(watcherPoint.transform.position, targetPosition, receiveGiftData.giftid);
        }
    }

    public void ShowToast(string msg)
    {
        ShowToast(msg, 1f);
    }

    public void ShowToast(string msg, float showTime)
    {
        // The toast is built on first use from Resources, parented to the object named Canvas, and
        // reused after that.
        if (!toast)
        {
            toast = Instantiate(Resources.Load("Prefabs/Stones/toast")) as GameObject;
            toast.transform.SetParent(GameObject.Find("Canvas").transform, false);
        }
        toast.transform.SetAsLastSibling();
        Text textCtl = toast.transform.Find("Text").gameObject.GetComponent<Text>();
        float width = 500f;
        float height = 80f;
        Font font = textCtl.font;
        font.RequestCharactersInTexture(msg, textCtl.fontSize, FontStyle.Normal);
        // The text width is the sum of glyph advances at the label's font size;
        // RequestCharactersInTexture first makes sure those glyphs exist.
        float textLength = 0f;
        CharacterInfo info;
        for (int i = 0; i < msg.Length; i++)
        {
            font.GetCharacterInfo(msg[i], out info, textCtl.fontSize);
            textLength += info.advance;
        }
        // Short text narrows the toast to fit with 120 of padding, so a width of 200 gives 320 by
        // 80. Long text keeps width 500 and adds 40 per 380-wide line plus 40, so 900 gives
        // ceil(2.37) = 3 lines and height 160.
        if (textLength < 380f)
        {
            width = textLength + 120f;
        }
        else
        {
            height = 40f * Mathf.Ceil(textLength / 380f) + 40f;
        }
        ((RectTransform)toast.transform).sizeDelta = new Vector2(width, height);
        // The start position is just above the top edge: half the toast's height beyond half the
        // screen height.
        toast.transform.localPosition = new Vector3(0f, Screen.height / 2 + height / 2f, 0f);
        if (toastSequence != null)
        {
            // Completing the old sequence runs its onComplete, which hides the toast, so it must
            // come before SetActive(true) or the new toast would be hidden.
            toastSequence.Complete();
        }
        toast.SetActive(true);
        textCtl.text = msg;
        toastSequence = DOTween.Sequence();
        // The toast drops to y = 200 with an overshoot in 0.3 s, stays for showTime seconds, then
        // returns above the screen in 0.2 s before hiding.
        toastSequence.Append(toast.transform.DOLocalMove(new Vector3(0f, 200f, 0f), 0.3f).SetEase(Ease.OutBack)).AppendInterval(showTime)
            .Append(toast.transform.DOLocalMove(new Vector3(0f, Screen.height / 2 + height / 2f, 0f), 0.2f));
        toastSequence.onComplete = delegate
        {
            toast.SetActive(false);
        };
    }

    private void FitCanvasScaler(CanvasScaler scaler)
    {
        // Screens wider than the threshold ratio match width, others match height. 1080 by 1920
        // gives 0.5625 and matches width; 1080 by 2340 gives about 0.46 and matches height.
        if ((float)Screen.width / Screen.height > 0.5622189f)
        {
            scaler.matchWidthOrHeight = 0f;
        }
        else
        {
            scaler.matchWidthOrHeight = 1f;
        }
    }

    private void FitFullScreen(Transform aimTransform)
    {
        // Scales the root to 92% when CommonFunc.IsiPhoneX returns true.
        if (CommonFunc.IsiPhoneX())
        {
            aimTransform.localScale *= 0.92f;
        }
    }
}
