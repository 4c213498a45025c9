/*
 * Base controller for game scenes that queues incoming message strings and handles them strictly
 * one at a time, plus a sliding toast and a canvas scaler adjustment. HoldAMessage enqueues and
 * starts the CompleteAMessage coroutine when idle; that coroutine passes the oldest message to the
 * overridable ReceiveAMessage, then waits for currentMessageComplete, which only CompleteMessage
 * (through InvokeCompleteMessage) or ResetMessagesHolder set back to true. A subclass handling a
 * message must end it one of those ways, or the queue stops advancing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlvaraGameControl : AlvaraBaseControl {
    [HideInInspector]
    public GameMode mode;
    [HideInInspector]
    public bool isReady;
    public Transform layer_activeShow;              //巡航层

    private GameObject toast;
    private Sequence toastSequence;

    public GameObject guideView;
    [HideInInspector]
    public string[] guideDatas;                              //引导信息
    [HideInInspector]
    public int guideIndex;                                   //引导步骤
    [HideInInspector]
    public GameObject ParentGameObjec;                       //父级对象　

    [HideInInspector]
    public int guideStep;

    [HideInInspector]
    public GameObject ChildGameObjec;                        //子级对象

    /*****************************************消息处理系统START****************************************/
    public void HoldAMessage(string message){
        messagesHolder.Add(message);
        // Starts a chain only when nothing is in progress and this is the only queued message;
        // otherwise the running chain picks it up later. With more than two waiting,
        // AsyDataForPause is called so the backlog can be caught up.
        if (currentMessageComplete && messagesHolder.Count == 1) {
            StartCoroutine(CompleteAMessage());
        }
        else if(messagesHolder.Count > 2){                        //　如果消息存在积压，开始移步，省略动画。先处理，后动作
            AsyDataForPause();
        }
    }

    public IEnumerator CompleteAMessage() {
        if (messagesHolder.Count > 0) {
            // Clearing the flag before dispatch marks a message as in progress, so HoldAMessage
            // does not start a second chain meanwhile.
            currentMessageComplete = false;
            string complateMessage = messagesHolder[0];
            messagesHolder.RemoveAt(0);
            ReceiveAMessage(complateMessage);
        }
        yield return new WaitUntil(() => currentMessageComplete);
        // Each step starts a fresh coroutine for the next message; once the queue empties in
        // History mode, replay continues with GetHistoryDuration, 1 unless overridden.
        if (messagesHolder.Count > 0) {
            StartCoroutine(CompleteAMessage());
        }else if (this.mode == GameMode.History) {
            CommonFunc.RunReplayMsg(GetHistoryDuration());
        }
    }

    public virtual void ReceiveAMessage(string message) { }

    public void InvokeCompleteMessage(float afterTime) {
        Invoke("CompleteMessage", afterTime);
    }

    void CompleteMessage() {
        currentMessageComplete = true;
    }

    public void ResetMessagesHolder() {
        currentMessageComplete = true;
        // Replacing the list drops every pending message and marks the system idle.
        messagesHolder = new List<string>();
    }

    public bool IsMessageIdle() {
        return currentMessageComplete && messagesHolder.Count == 0;
    }

    public virtual void AsyDataForPause() {
        if(this.mode == GameMode.Online) {
            NetManager.Instance().RecoverGame();
        }
    }

    public virtual float GetHistoryDuration() { return 1; }
    /*****************************************消息处理系统END****************************************/
	
    public void ShowToast(string msg) {
        ShowToast(msg, 1.0f);
    }

    public void ShowToast(string msg, float showTime) {

        // The toast prefab is created once under Canvas and reused on later calls.
        if (!toast) {
            toast = Instantiate(Resources.Load("Prefabs/Stones/toast")) as GameObject;
            toast.transform.SetParent(GameObject.Find("Canvas").transform, false);
        }
        toast.transform.SetAsLastSibling();
        Text textCtl = toast.transform.Find("Text").gameObject.GetComponent<Text>();

        float width = 500f;     //底框的宽度
        float height = 80f;     //底框的高度

        //计算所显示文字的总长度
        textCtl.font.RequestCharactersInTexture(msg, textCtl.fontSize, FontStyle.Normal);
        float textLength = 0;
        CharacterInfo characterInfo;
        for (int i = 0; i < msg.Length; i++) {
            textCtl.font.GetCharacterInfo(msg[i], out characterInfo, textCtl.fontSize);
            textLength += characterInfo.advance;
        }
        // Short text shrinks the box to fit: a width of 200 gives 320 × 80. Longer text keeps
        // width 500 and grows by rows of 380: 800 gives Ceil(2.1) = 3, so height 40 × 3 + 40 =
        // 160.
        if (textLength < 380) {
            width = textLength + 120;
        }
        else {
            height = 40 * Mathf.Ceil(textLength / 380f) + 40;
        }
        (toast.transform as RectTransform).sizeDelta = new Vector2(width, height);
        toast.transform.localPosition = new Vector3(0, Screen.height/2 + height/2, 0);

        //DOTween 动画让toast从底框到顶框再到底框
        if (toastSequence != null) {
            // Completing a running sequence jumps it to its end and runs its onComplete, hiding
            // the old toast before the new text is shown.
            toastSequence.Complete();
        }
        toast.SetActive(true);
        textCtl.text = msg;
        toastSequence = DOTween.Sequence();
        // Slides to y 200 in 0.3 s with an overshooting ease, holds for showTime, then slides back
        // to the start position in 0.2 s and hides.
        toastSequence.Append(toast.transform.DOLocalMove(new Vector3(0, 200, 0), 0.3f).SetEase(Ease.OutBack));
        toastSequence.AppendInterval(showTime);
        toastSequence.Append(toast.transform.DOLocalMove(new Vector3(0, Screen.height / 2 + height / 2, 0), 0.2f));
        toastSequence.onComplete = () => {
            toast.SetActive(false);
        };
    }

    /*********************************************************************************************************/
    //调整摄像机尺寸适配屏幕
    public void FitMainCarmeraSizeToScreen() {

    }
    
    public void FitMainCameraFieldViewToScreen(int aimWidth, int aimHeight, float aimField) {

    }

    /*矫正特殊分辨率的设备*/
    public void FitSpecialPhonesOfTransform(Transform aimTransform) {

    }

    //矫正特殊分辨率的单个手机
    public void FitSpecialPhoneForTransform(Transform aimTransform) {

    }

    public void FitCanvasScaler(CanvasScaler scaler, bool isLandscape) {
        int longSide = 0;
        int shortSide = 0;
        if (Screen.width > Screen.height) {
            longSide = Screen.width;
            shortSide = Screen.height;
        }
        else {
            longSide = Screen.height;
            shortSide = Screen.width;
        }
        // 750/1334 is about 0.562; a squarer screen such as 1080 × 1920 (0.5625) matches by width
        // in landscape (0) or by height in portrait (1), while taller screens keep the scaler's
        // current setting.
        if ((float)shortSide / (float)longSide > (750f / 1334f)) {
            scaler.matchWidthOrHeight = isLandscape ? 0 : 1;
        }

    }

    /*********************************************************************************************************/
    private List<string> messagesHolder = new List<string>();
    bool currentMessageComplete = true;
}
