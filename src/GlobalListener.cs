/*
 * A persistent listener handles app-wide concerns. It forwards error-level log messages to
 * Crashlytics and maps the Escape key to closing the topmost layer of the Login, Hall or Shop
 * scene, or to a quit prompt. It passes pause and focus changes to the voice controller and web
 * service, and refreshes network clients after a long stay in the background. It also holds static
 * handlers for the follow-user room lookup, a coroutine that sends one GPS fix to the server, and
 * a delayed loudspeaker trigger. The Escape handlers walk UI children from last to first and act
 * on the first match, so each press closes one layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GlobalListener : MonoBehaviour
{
    /// <summary>
    /// The realtime stamp of the last pause, or of the last resume that triggered a refresh; it
    /// starts at 0.
    /// </summary>
    float lastPauseRealTime; //程序最后切换到后台时的时间
    const float pauseTimeLimit = 10; //程序切后台再切换回后台时间限制如(后台时间小于10s不刷新请求)

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // logMessageReceivedThreaded can invoke ReportCrash from any thread. The handler is not
        // removed in this class, so it stays registered for as long as the app runs.
        Application.logMessageReceivedThreaded += ReportCrash;
    }

    void ReportCrash(string condition, string stackTrace, LogType type)
    {
        // The Debug.Log below raises the same event with LogType.Log, which this filter ignores,
        // so reporting does not recurse.
        if (type == LogType.Assert || type == LogType.Error || type == LogType.Exception)
        {
            Debug.Log("统计到崩溃信息:" + type.ToString() + "\n" + condition + "\n" + stackTrace + "------------\n");
            Fabric.Crashlytics.Crashlytics.RecordCustomException(type.ToString(), condition, stackTrace);
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Scene activeScene = SceneManager.GetActiveScene();
            // Scenes without a case here ignore Escape.
            switch (activeScene.name)
            {
                case "Login":
                    CloseLoginPanel();
                    break;
                case "Hall":
                    CloseHallPanel();
                    break;
                case "Shop":
                    CloseShopPanel();
                    break;
                default:
                    break;
            }
        }
    }

    void CloseShopPanel()
    {
        // Makes two passes, both from the last child down to index 1. First, the Canvas's direct
        // children are scanned and the first active one tagged popwindow is closed. Then the
        // children of Canvas child 0 are scanned: the first active one is closed if tagged
        // popwindow, and otherwise the Shop dialog's return runs. Index 0 is never examined at
        // either level, and if nothing is active the key does nothing.
        Transform canvasTrans = GameObject.Find("Canvas").transform;
        if (canvasTrans != null)
        {
            //判断弹窗是否是激活状态
            for (int i = canvasTrans.childCount - 1; i > 0; i--)
            {
                GameObject db = canvasTrans.GetChild(i).gameObject;
                if (db.activeInHierarchy && db.tag == "popwindow")
                {
                    db.SetActive(false);
                    return;
                }
            }

            for (int i = canvasTrans.GetChild(0).childCount - 1; i > 0; i--)
            {
                GameObject go = canvasTrans.GetChild(0).GetChild(i).gameObject;
                if (go.activeInHierarchy)
                {
                    if (go.tag == "popwindow")
                    {
                        go.SetActive(false);
                        return;
                    }
                    else
                    {
                        canvasTrans.Find("Shop").GetComponent<ShopDlg>().OnClick_Return();
                        return;
                    }
                }
            }
        }
    }

    void CloseLoginPanel()
    {
        //先关闭弹窗
        Transform transPopWindow = UIRootManager.Instance.transPopWindow;
        // Pop windows are destroyed rather than hidden, the last active one first, one per press.
        if (transPopWindow.gameObject.activeSelf && transPopWindow.childCount != 0)
        {
            for(int i = transPopWindow.childCount - 1; i >= 0; i--)
            {
                GameObject window = transPopWindow.GetChild(i).gameObject;
                if (window.activeSelf)
                {
                    GameObject.Destroy(window);
                    return;
                }
            }
        }

        //弹出其它UI界面
        Transform transReUseUI = UIRootManager.Instance.transReUseUI;
        // Scanning active reusable panels from the last down, the first one whose name has a case
        // gets its return handler. Active children with other names are skipped and the scan
        // continues. Names ending in (Clone) are the ones Unity gives instantiated prefabs.
        if (transReUseUI.gameObject.activeSelf && transReUseUI.childCount != 0)
        {
            for (int i = transReUseUI.childCount - 1; i >= 0; i--)
            {
                GameObject child = transReUseUI.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    switch (child.name)
                    {
                        case "Login":
                            child.GetComponent<LoginDlg>().OnClick_Return();
                            return;
                        case "GameDetailsDlg":
                            child.GetComponent<GameDetailsDlg>().Onclick_Return();
                            return;
                        case "Register":
                            child.GetComponent<RegisterDlg>().OnClick_Return();
                            return;
                        case "SearchDlg":
                            child.GetComponent<SearchDlg>().OnClick_Return();
                            return;
                        case "SetupDlg":
                            child.GetComponent<SetupDlg>().OnClick_Return();
                            return;
                        case "WebView":
                            child.GetComponent<WebViewDlg_New>().ReturnBtnClick();
                            return;
                        case "RecommendRecord":
                            child.GetComponent<RecommendRecordDlg>().OnClick_Return();
                            return;
                        case "Friend":
                            child.GetComponent<FriendDlg>().OnClick_Return();
                            return;
                        case "FriendList(Clone)":
                            child.GetComponent<FriendListDlg>().OnClick_Return();
                            return;
                        case "FriendChat(Clone)":
                            child.GetComponent<FriendChatDlg>().OnClick_Return();
                            return;
                        case "Support":
                            child.GetComponent<SupportDlg>().OnClick_Return();
                            return;
                        case "Competition":
                            child.GetComponent<CompetitionDlg>().OnClick_Return();
                            return;
                    }
                }
            }
        }

        //app退出
        if (UIRootManager.Instance.transMainPanel.gameObject.activeSelf)
        {
            // The quit prompt appears only when nothing above was closed and the main panel is
            // active.
            UIRootManager.Instance.CreatConfirmDlg("确定要退出应用吗？",QuitCallback);
        }
    }

    void QuitCallback()
    {
        // The web service is told the app is inactive before it quits.
        WebSendMessage.Instance().SendChangeActiveService(false);
        Application.Quit();
    }

    void CloseHallPanel()
    {
        //关闭弹出窗口，弹出其他UI界面
        Transform canvasTrans = GameObject.Find("Canvas").transform;
        // Scans Canvas children from last to first, skipping MessageBox(Clone) and inactive ones.
        // The first remaining child decides the action: a popwindow is hidden, known dialogs run
        // their return, Room gets special handling and HallBottom prompts to quit. Active children
        // with other names are passed over.
        for (var i = canvasTrans.childCount - 1; i >= 0; i--)
        {
            Transform child = canvasTrans.GetChild(i);
            if (child.name.Equals("MessageBox(Clone)") || child.gameObject.activeSelf == false)
            {
                continue;
            }

            if(child.tag == "popwindow")
            {
                child.gameObject.SetActive(false);
                return;
            }
            
            if (child.name == "OtherPlayer")
            {
                child.GetComponent<OtherPlayerDlg>().OnClick_Return();
                return;
            }
            else if (child.name == "Competition")
            {
                child.GetComponent<CompetitionDlg>().OnClick_Return();
                return;
            }
            else if (child.name == "Room")
            {
                // Inside Room, its children from last to index 1 are checked. An active popwindow
                // is hidden, and any other active child makes the whole Room return. If none is
                // active, Room returns as well.
                for (int j = child.childCount - 1; j > 0; j--)
                {
                    GameObject go = child.GetChild(j).gameObject;
                    if (go.activeSelf)
                    {
                        if (go.tag == "popwindow")
                        {
                            go.gameObject.SetActive(false);
                            return;
                        }
                        else
                        {
                            child.GetComponent<RoomDlg>().OnClick_Return();
                            return;
                        }
                    }
                }

                child.GetComponent<RoomDlg>().OnClick_Return();
                return;
            }
            else if (child.name == "HallBottom")
            {
                //App退出
                if (canvasTrans.Find("Hall") != null)
                {
                    canvasTrans.Find("Hall").GetComponent<HallDlg>().OnClick_QuitGame();
                }
                return;
            }
            else if (child.name == "Rank")
            {
                child.GetComponent<RankDlg>().OnClick_Return();
                return;
            }
            else if (child.name == "RuleIntroduce")
            {
                child.GetComponent<WebViewDlg_New>().ReturnBtnClick();
                return;
            }
            else if (child.name == "RecordInfo")
            {
                child.GetComponent<RecordInfoDlg>().OnClick_Return();
                return;
            }
            else if (child.name == "Personal")
            {
                child.GetComponent<PersonalDlg>().OnClick_Return();
                return;
            }
        }
    }

    //连麦
    void OnApplicationPause(bool pauseStatus)
    {
        // Voice is paused or resumed before the background-time bookkeeping.
        if (GVoiceController.Instance() != null)
            GVoiceController.Instance().HandleApplicationPause(pauseStatus);

        HandlePause(pauseStatus);
    }

    void HandlePause(bool pauseStatus)
    {
        //后台转到前台
        if (pauseStatus == false)
        {
            // A refresh happens only after more than pauseTimeLimit seconds in the background.
            // Example: paused at 100 s and resumed at 105 s gives 5, so no refresh. Resumed at 115
            // s gives 15, so the stamp becomes 115 and both client checks run.
            if (Time.realtimeSinceStartup - lastPauseRealTime > pauseTimeLimit)
            {
                lastPauseRealTime = Time.realtimeSinceStartup;
                HandlePauseAwake();
            }
        }
        else
        {
            lastPauseRealTime = Time.realtimeSinceStartup;
        }
    }

    void HandlePauseAwake()
    {
        NetManager.Instance().CheckClient();

        NetManager.Instance().CheckLoudspeakerClient();
    }

    void OnApplicationFocus(bool focus)
    {
        // Focus is reported both ways, independently of the pause handling.
        WebSendMessage.Instance().SendChangeActiveService(focus);
    }

    /// <summary>
    /// Checks run in order: data present, game enabled in the system config, game type supported by
    /// this client, then positive ids and a non-null password (an empty password passes). Only the
    /// disabled-game case fails without a message to the user.
    /// </summary>
    public static void FollowAndGetUserRoomInfoSuccess(LitJson.JsonData data)
    {
        Debug.Log("GetUserRoomInfoSuccess");

        if (null != data)
        {
            // The explicit LitJson casts expect gameid and roomid to hold integers and password a
            // string.
            int gameId = (int)data["gameid"];
            int roomId = (int)data["roomid"];
            string password = (string)data["password"];

            if (!NetManager.Instance().systemConfigData.isOpenGame)
            {
                Debug.Log("Is not open game");
                return;
            }

            if (!CommonFunc.CompareGameType(gameId))
            {
                Debug.Log("版本错误");
                CommonFunc.ShowMessage("当前版本不支持,请更新", 2f);
                return;
            }

            if (gameId > 0 && roomId > 0 && password != null)
            {
                NetManager.Instance().JumpIntoRoomForNormalMode(gameId, roomId, password);
            }
            else
            {
                Debug.Log("跟随未获取到目标用户gameId roomId数据");
                CommonFunc.ShowMessage("当前用户不在游戏房间", 2f);
            }
        }
        else
        {
            Debug.Log("跟随未获取到目标用户data数据");
            CommonFunc.ShowMessage("当前用户不在游戏房间", 2f);
        }
    }

    public static void FollowAndGetUserRoomInfoFailure()
    {
        Debug.Log("GetUserRoomInfoFailure");

        CommonFunc.ShowMessage("当前用户不在游戏房间", 2f);
    }

    //获取GPS信息发送到服务器
    public void StartCoroutineForLocation()
    {
        // Location is only requested for a logged-in user with a positive id.
        if (NetManager.Instance().userData.userid > 0)
        {
            StartCoroutine(GetLocation());
        }
    }

    IEnumerator GetLocation()
    {
        //检查设备上启用的位置服务
        if (!Input.location.isEnabledByUser)
        { 
            yield break;
        }

        //启动位置服务(这将激活硬件传感器) 
        Input.location.Start();

        // 等待服务初始化 
        int maxWait = 20;

        // Polls once per second, for at most 20 seconds, while the service is still initializing.
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        // 如果服务在20秒内未初始化，则认为初始化失败 
        if (maxWait < 1)
        { 
            // When maxWait reaches 0, it counts as a timeout even if the status changed during the
            // last wait.
            Input.location.Stop();
            yield break;
        }

        // 如果连接失败返回  
        if (Input.location.status == LocationServiceStatus.Failed)
        { 
            Input.location.Stop();
            yield break;
        }

        //拿到经纬度且判断是否拿到有效数值，赋值
        if (Mathf.Abs(Input.location.lastData.latitude) > 0.00001f && Mathf.Abs(Input.location.lastData.longitude) > 0.00001f && Mathf.Abs(Input.location.lastData.latitude) > 0.00001f)
        {
            // A fix is sent only when both latitude and longitude exceed 0.00001 in magnitude, so
            // a 0,0 reading counts as no fix; altitude is passed unchecked.
            WebSendMessage.Instance().SendUpdateLocationService(Input.location.lastData.latitude, Input.location.lastData.longitude, Input.location.lastData.altitude);
        }
        // The service is stopped on every exit path after Start, which turns the sensor back off.
        Input.location.Stop();
    }

    public void PlayLoudspeakerAfterLoadGame()
    {
        // Invoke finds the method by its string name after 3 seconds, so renaming
        // PlayLoudspeakerInGame breaks this without a compile error.
        Invoke("PlayLoudspeakerInGame", 3.0f);
    }

    void PlayLoudspeakerInGame()
    {
        NetManager.Instance().netLoudspeaker.PlayLouder();
    }
}
