/*
 * Wraps a GCloudVoice engine in a singleton that survives scene loads, joins and leaves one team
 * voice room at a time, and tracks microphone and speaker state. Setup must run first: it fetches
 * the engine, registers the app info, initializes the engine, selects real-time mode and hooks
 * three engine callbacks. Every room and audio call below is skipped until IsInited is true, and
 * Update polls the engine only after that. Room requests go through two slots. curEvent holds the
 * request in flight or in effect, and nextEvent holds a single queued request. The completion
 * callbacks pick up the queued request, so calls made while a join or quit is pending are replayed
 * in order.
 */
using gcloud_voice;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GVoiceController : MonoBehaviour
{
    /// <summary>
    /// Stays null until Setup obtains it; the null checks below let every public method be called
    /// before Setup without throwing.
    /// </summary>
    private IGCloudVoice sVoiceEngine;

    enum VoiceStatus
    {
        RequestJoin,
        JoinComplete,
        RequestQuit,
        QuitComplete
    }

    private class VoiceEvent
    {
        public VoiceStatus status;
        public string roomName;

        public VoiceEvent(VoiceStatus v, string s)
        {
            status = v;
            roomName = s;
        }
    };

    /// <summary>
    /// curEvent moves through QuitComplete, RequestJoin, JoinComplete, RequestQuit and back to
    /// QuitComplete. QuitComplete with an empty name is the idle starting state.
    /// </summary>
    private VoiceEvent curEvent = new VoiceEvent(VoiceStatus.QuitComplete, "");
    /// <summary>
    /// nextEvent holds at most one deferred request, and a newer JoinRoom or QuitRoom made during a
    /// pending operation overwrites it. Status QuitComplete here means nothing is queued.
    /// </summary>
    private VoiceEvent nextEvent = new VoiceEvent(VoiceStatus.QuitComplete, "");

    bool IsInited = false;
    bool IsMicOn = false;
    bool IsSpeakerOn = false;

    /// <summary>
    /// While true, the microphone is kept closed: a successful join skips OpenMic and SwitchMic
    /// refuses to toggle.
    /// </summary>
    bool IsGameWatchMode = false;

    public bool GetMicStatus()
    {
        return IsMicOn;
    }
    public bool GetSpeakerStatus()
    {
        return IsSpeakerOn;
    }

    /// <summary>
    /// The callback is invoked after each member speaking-status update. Only one listener is kept,
    /// so InitCallback replaces any earlier one.
    /// </summary>
    public delegate void RefreshSpeakerCallback();
    private RefreshSpeakerCallback _refreshSpeakerCallback = null;
    public void InitCallback(RefreshSpeakerCallback func)
    {
        _refreshSpeakerCallback = func;
    }
    public void ResetCallback()
    {
        _refreshSpeakerCallback = null;
    }
    
    private static GVoiceController instance;
    public static GVoiceController Instance()
    {
        return instance;
    }

    // Unity3d引擎入口函数  
    void Awake()
    {
        // The first instance becomes the singleton and persists across scenes. Any later copy
        // destroys its own GameObject, so Instance() keeps returning the first one.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void Setup()
    {
        if (sVoiceEngine == null)
        {
            sVoiceEngine = GCloudVoice.GetEngine();
        }

        if (sVoiceEngine != null)
        {
            //openLog还是closeLog
            sVoiceEngine.EnableLog(false);

            string gameId = "YOUR_GVOICE_GAME_ID";
            string gameKey = "YOUR_GVOICE_GAME_KEY";
            // The open ID is the logged-in user's id as text, so NetManager's user data must be
            // filled before Setup.
            string openID = NetManager.Instance().userData.userid.ToString();

            //设置应用信息
            int ret = sVoiceEngine.SetAppInfo(gameId, gameKey, openID);
            // A nonzero result ends Setup silently with IsInited still false, which leaves the
            // whole controller inert.
            if (ret != 0)
            {
                return;
            }

            //初始化
            ret = sVoiceEngine.Init();
            if (ret == 0)
            {
                // IsInited must be set before SetRealTimeMode, because that method does nothing
                // while it is false.
                IsInited = true;
            }
            else
            {
                IsInited = false;
                return;
            }

            //设置语音模式
            SetRealTimeMode();

            //语音回调事件
            sVoiceEngine.OnJoinRoomComplete += JoinRoomCompleteCallback;
            // The handlers are attached only after a successful Init. They advance the
            // curEvent/nextEvent state and copy speaking flags into the room member data.
            sVoiceEngine.OnQuitRoomComplete += QuitRoomCompleteCallback;
            sVoiceEngine.OnMemberVoice += MemberVoiceCallback;
        }
        else
        {
            // The engine stays null here, so a later Setup call tries GetEngine again.
            CommonFunc.ShowMessage("语音模块启动失败");
        }
    }
    
    void Update()
    {
        if (sVoiceEngine != null && IsInited)
        {
            // Before a successful Init, Update does nothing.
            sVoiceEngine.Poll();
        }
    }

    void SetRealTimeMode()
    {
        if (sVoiceEngine != null && IsInited)
        {
            // The return code is ignored, and like the other mode setters this is a no-op before
            // Init succeeds.
            int ret = sVoiceEngine.SetMode(GCloudVoiceMode.RealTime);
        }
    }

    void SetMessageMode()
    {
        if (sVoiceEngine != null && IsInited)
        {
            int ret = sVoiceEngine.SetMode(GCloudVoiceMode.Messages);
        }
    }

    void SetRsttMode()
    {
        if (sVoiceEngine != null && IsInited)
        {
            int ret = sVoiceEngine.SetMode(GCloudVoiceMode.RSTT);
        }
    }

    // 语音回调
    public void HandleApplicationPause(bool bPauseStatus)
    {
        // 暂停
        if (bPauseStatus)
        {
            // Pause and resume only need an engine, not a successful Init.
            PauseVoice();
        }
        // 重新开始
        else
        {
            ResumeVoice();
        }
    }

    void ResumeVoice()
    {
        if (sVoiceEngine != null)
        {
            sVoiceEngine.Resume();
        }
    }

    void PauseVoice()
    {
        if (sVoiceEngine != null)
        {
            sVoiceEngine.Pause();
        }
    }

    public void JoinRoom(string roomName)
    {
        // The request is ignored before Setup has succeeded, and also for a null or empty room
        // name.
        if (sVoiceEngine == null || !IsInited)
        {
            return;
        }

        if (string.IsNullOrEmpty(roomName))
        {
            return;
        }

        // When idle, the join starts now. Otherwise it is queued and replayed by the callbacks.
        // Example: JoinRoom("A") then JoinRoom("B") before A completes leaves cur = RequestJoin A
        // and next = RequestJoin B. When A succeeds, the callback quits A, and the quit callback
        // then joins B.
        if (curEvent.status == VoiceStatus.QuitComplete)
        {
            //setup cur
            curEvent.status = VoiceStatus.RequestJoin;
            curEvent.roomName = roomName;
            //Do Join Action
            int timeout = 10000; //joinRoom和QuitRoom接口，需要网络请求，如果timeout设为0，joinRoom立即返回以及QuitRoom会立即返回，但是如果此时没有网络会立即收到connectBroken回调；建议游戏设置timeout为10000，这样就相当于同步接口使用，如果没网会收到GV_ON_NET_ERR回调
            sVoiceEngine.JoinTeamRoom(roomName, timeout);
        }
        else
        {
            //setup next
            nextEvent.status = VoiceStatus.RequestJoin;
            nextEvent.roomName = roomName;
        }
    }

    public void QuitRoom()
    {
        if (sVoiceEngine == null || !IsInited)
        {
            return;
        }

        // There is nothing to leave when idle. While a quit is already in flight (RequestQuit),
        // neither branch below matches, so a second QuitRoom is dropped.
        if (curEvent.status == VoiceStatus.QuitComplete)
        {
            return;
        }

        if (string.IsNullOrEmpty(curEvent.roomName))
        {
            return;
        }

        // In a joined room, mic and speaker are closed before the quit so both flags read false
        // afterwards; the next successful join reopens them. While the join is still pending, the
        // quit is instead queued in nextEvent, replacing any queued join, and
        // JoinRoomCompleteCallback carries it out.
        if (curEvent.status == VoiceStatus.JoinComplete)
        {
            CloseMic();
            CloseSpeaker();
            //setup cur
            curEvent.status = VoiceStatus.RequestQuit;
            int timeout = 10000; //joinRoom和QuitRoom接口，需要网络请求，如果timeout设为0，joinRoom立即返回以及QuitRoom会立即返回，但是如果此时没有网络会立即收到connectBroken回调；建议游戏设置timeout为10000，这样就相当于同步接口使用，如果没网会收到GV_ON_NET_ERR回调
            sVoiceEngine.QuitRoom(curEvent.roomName, timeout);
        }
        else if (curEvent.status == VoiceStatus.RequestJoin)
        {
            //对方还没收到join成功回调 
            //setup event
            nextEvent.status = VoiceStatus.RequestQuit;
        }
    }

    // 回调函数
    void JoinRoomCompleteCallback(IGCloudVoice.GCloudVoiceCompleteCode code, string roomName, int memberID)
    {
        // On success the room becomes current, and a queued request takes priority over the normal
        // open-audio flow. A queued quit is cleared and run. A queued join is left in nextEvent
        // while this room is quit, so QuitRoomCompleteCallback can join it.
        if (IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC == code)
        {
            curEvent.status = VoiceStatus.JoinComplete;
            if (nextEvent.status == VoiceStatus.RequestQuit)
            {
                // The queue is emptied before QuitRoom, which sees curEvent as JoinComplete and
                // sends the quit.
                nextEvent.status = VoiceStatus.QuitComplete;
                //we will deal with next event which is quiting room.
                QuitRoom();
            }
            else if (nextEvent.status == VoiceStatus.RequestJoin)
            {
                //previous room is invalid
                QuitRoom();
            }
            else
            {
                
                OpenSpeaker();

                if (!IsGameWatchMode)
                {
                    OpenMic();
                }

                // The Room panel, if present in the Hall scene, refreshes its voice display. The
                // engine-assigned memberID is then sent to the server; these ids are the
                // voiceMemberID values MemberVoiceCallback matches.
                Scene scene = SceneManager.GetActiveScene();
                if (scene.name == "Hall")
                {
                    GameObject roomPage = GameObject.Find("/Canvas/Room");
                    if (roomPage != null)
                    {
                        roomPage.GetComponent<RoomDlg>().RefreshVoiceStatus();
                    }
                }

                //向服务器发送语音中的id
                NetManager.Instance().netSendMsg.Send_VoiceMemberIDChange(memberID);

                CommonFunc.ShowMessage("连麦成功");
            }
        }
        else
        {
            string temp = "连接语音服务器出现错误";
            if (IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_NET_ERR == code)
            {
                temp = "网络欠佳，连接语音服务器出现错误";
            }
            // Any failed join resets both slots, so a queued join or quit is discarded and the
            // controller returns to idle. The failure code only chooses the message text.
            curEvent.status = VoiceStatus.QuitComplete;
            nextEvent.status = VoiceStatus.QuitComplete;

            CommonFunc.ShowMessage(temp);
        }
    }

    // 回调函数
    void QuitRoomCompleteCallback(IGCloudVoice.GCloudVoiceCompleteCode code, string roomName, int memberID)
    {
        // Only a successful quit changes state; for any other code, curEvent stays in RequestQuit.
        if (code == IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC)
        {
            curEvent.status = VoiceStatus.QuitComplete;
            if (nextEvent.status == VoiceStatus.RequestJoin)
            {
                // ok we will deal with next event which is join room.  
                // last next event set to cur event.
                nextEvent.status = VoiceStatus.QuitComplete;
                // nextEvent is reset first, so JoinRoom sees curEvent idle and starts the join at
                // once, copying the name into curEvent.
                JoinRoom(nextEvent.roomName);
            }
        }
    }

    /// <summary>
    /// members carries count pairs: entry 2k is an engine member id and entry 2k+1 its status,
    /// where a positive status means speaking.
    /// </summary>
    void MemberVoiceCallback(int[] members, int count)
    {
        List<RoomMemberData> roomMemberDataList = NetManager.Instance().userData.roomMemberDataList;

        for (int k = 0; k < count; k++)
        {
            var findIndex = 2 * k;
            // The loop stops before reading a pair whose status entry would lie past the array
            // end. Example: with Length 4 and count 3, pairs at 0 and 2 are read, then findIndex 4
            // >= 3 breaks.
            if(findIndex >= members.Length - 1)
            {
                break;
            }

            for (int i = 0; i < roomMemberDataList.Count; i++)
            {
                // Room members without a stored positive voiceMemberID are never matched.
                if (roomMemberDataList[i].voiceMemberID > 0) //当前房间中的成员，需要先保存voiceid
                {
                    if (roomMemberDataList[i].voiceMemberID == members[2 * k])
                    {
                        roomMemberDataList[i].speakStatus = (members[2 * k + 1] > 0);
                    }
                }
            }
        }

        // The refresh callback runs after every update, even when count is 0.
        if (_refreshSpeakerCallback != null)
        {
            _refreshSpeakerCallback();
        }
    }

    // 操作声音
    void OpenMic()
    {
        // The flags gate the engine calls, so repeated opens or closes are skipped. Each flag
        // follows the engine result, where 0 means success: a failed open leaves it false and a
        // failed close leaves it true.
        if (sVoiceEngine != null && IsInited && !IsMicOn)
        {
            int ret = sVoiceEngine.OpenMic();
            if (ret == 0)
            {
                IsMicOn = true;
            }
            else
            {
                IsMicOn = false;
            }
        }
    }
    void CloseMic()
    {
        if (sVoiceEngine != null && IsInited && IsMicOn)
        {
            int ret = sVoiceEngine.CloseMic();
            if (ret == 0)
            {
                IsMicOn = false;
            }
            else
            {
                IsMicOn = true;
            }
        }
    }
    void OpenSpeaker()
    {
        if (sVoiceEngine != null && IsInited && !IsSpeakerOn)
        {
            int ret = sVoiceEngine.OpenSpeaker();
            if (ret == 0)
            {
                IsSpeakerOn = true;
            }
            else
            {
                IsSpeakerOn = false;
            }
        }
    }
    void CloseSpeaker()
    {
        if (sVoiceEngine != null && IsInited && IsSpeakerOn)
        {
            int ret = sVoiceEngine.CloseSpeaker();
            if (ret == 0)
            {
                IsSpeakerOn = false;
            }
            else
            {
                IsSpeakerOn = true;
            }
        }
    }

    /// <summary>
    /// Returns the mic state after the toggle, which is unchanged if the engine call failed. In
    /// watch mode it returns false without touching the mic.
    /// </summary>
    public bool SwitchMic()
    {
        //观战时不可开启，但是保持静音状态
        if (IsGameWatchMode)
        {
            return false;
        }

        if (IsMicOn)
        {
            CloseMic();
        }
        else
        {
            OpenMic();
        }

        return IsMicOn;
    }

    /// <summary>
    /// Unlike SwitchMic, this is not restricted by watch mode; it returns the resulting speaker
    /// state.
    /// </summary>
    public bool SwitchSpeaker()
    {
        if (IsSpeakerOn)
        {
            CloseSpeaker();
        }
        else
        {
            OpenSpeaker();
        }

        return IsSpeakerOn;
    }

    public void SetWatchMode(bool bWatch)
    {
        // Entering watch mode closes an open mic, but leaving it does not reopen the mic.
        if (bWatch && IsMicOn)
        {
            CloseMic();
        }

        IsGameWatchMode = bWatch;
    }
}
