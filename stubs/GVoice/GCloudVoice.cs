// Stand-in for the Tencent GVoice SDK (gcloud_voice): one voice engine whose room joins and quits are answered through Poll.
using System;
using System.Collections.Generic;

namespace gcloud_voice
{
    public enum GCloudVoiceMode
    {
        RealTime = 0,
        Messages = 1,
        RSTT = 3
    }

    public abstract class IGCloudVoice
    {
        public enum GCloudVoiceCompleteCode
        {
            GV_ON_JOINROOM_SUCC = 1,
            GV_ON_NET_ERR = 5,
            GV_ON_QUITROOM_SUCC = 6
        }

        public delegate void JoinRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);

        public delegate void QuitRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);

        public delegate void MemberVoiceHandler(int[] members, int count);

        public abstract event JoinRoomCompleteHandler OnJoinRoomComplete;
        public abstract event QuitRoomCompleteHandler OnQuitRoomComplete;
        public abstract event MemberVoiceHandler OnMemberVoice;

        public abstract int SetAppInfo(string appID, string appKey, string openID);
        public abstract int Init();
        public abstract int EnableLog(bool enable);
        public abstract int SetMode(GCloudVoiceMode mode);
        public abstract int Poll();
        public abstract int Pause();
        public abstract int Resume();
        public abstract int JoinTeamRoom(string roomName, int msTimeout = 10000);
        public abstract int QuitRoom(string roomName, int msTimeout = 10000);
        public abstract int OpenMic();
        public abstract int CloseMic();
        public abstract int OpenSpeaker();
        public abstract int CloseSpeaker();
    }

    public static class GCloudVoice
    {
        static GCloudVoiceEngine engine;

        public static IGCloudVoice GetEngine()
        {
            return Engine;
        }

        // The same shared engine, typed for tests.
        public static GCloudVoiceEngine Engine
        {
            get { return engine ?? (engine = new GCloudVoiceEngine()); }
        }

        // A fresh engine on the next GetEngine, and the default join answer.
        public static void Reset()
        {
            engine = null;
            GCloudVoiceEngine.NextJoinCode = IGCloudVoice.GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC;
        }
    }

    // Every call succeeds (returns 0); completions and member-voice events wait for the next Poll.
    public class GCloudVoiceEngine : IGCloudVoice
    {
        // What the next JoinTeamRoom answers.
        public static GCloudVoiceCompleteCode NextJoinCode = GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC;

        public bool Inited, Paused, MicOpen, SpeakerOpen;
        public string OpenId, CurrentRoom;
        public GCloudVoiceMode Mode;
        public int MemberId;

        int lastMemberId;
        readonly Queue<Action> pending = new Queue<Action>();

        public override event JoinRoomCompleteHandler OnJoinRoomComplete;
        public override event QuitRoomCompleteHandler OnQuitRoomComplete;
        public override event MemberVoiceHandler OnMemberVoice;

        public override int SetAppInfo(string appID, string appKey, string openID)
        {
            OpenId = openID;
            return 0;
        }

        public override int Init()
        {
            Inited = true;
            return 0;
        }

        /// <summary>
        /// This stub ignores the flag and only returns 0, whereas the SDK switches its logging on
        /// or off.
        /// </summary>
        public override int EnableLog(bool enable)
        {
            return 0;
        }

        public override int SetMode(GCloudVoiceMode mode)
        {
            Mode = mode;
            return 0;
        }

        // Delivers what was queued before this call; what the handlers queue waits for the next Poll.
        public override int Poll()
        {
            for (int n = pending.Count; n > 0; n--)
            {
                pending.Dequeue()();
            }
            return 0;
        }

        public override int Pause()
        {
            Paused = true;
            return 0;
        }

        public override int Resume()
        {
            Paused = false;
            return 0;
        }

        /// <summary>
        /// This stub checks neither Init nor SetMode and ignores msTimeout, so a join never times
        /// out here and always answers NextJoinCode at the next Poll; the SDK instead returns an
        /// error code when it is not initialised or not in the right mode.
        /// </summary>
        public override int JoinTeamRoom(string roomName, int msTimeout = 10000)
        {
            GCloudVoiceCompleteCode code = NextJoinCode;
            pending.Enqueue(() =>
            {
                int id = 0;
                if (code == GCloudVoiceCompleteCode.GV_ON_JOINROOM_SUCC)
                {
                    CurrentRoom = roomName;
                    id = MemberId = ++lastMemberId;
                }
                OnJoinRoomComplete?.Invoke(code, roomName, id);
            });
            return 0;
        }

        public override int QuitRoom(string roomName, int msTimeout = 10000)
        {
            pending.Enqueue(() =>
            {
                int id = MemberId;
                CurrentRoom = null;
                MemberId = 0;
                OnQuitRoomComplete?.Invoke(GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC, roomName, id);
            });
            return 0;
        }

        /// <summary>
        /// This stub only sets the flag, without checking for a joined room or the mode, whereas
        /// the SDK's OpenMic reports an error unless a real-time room has been joined.
        /// </summary>
        public override int OpenMic()
        {
            MicOpen = true;
            return 0;
        }

        public override int CloseMic()
        {
            MicOpen = false;
            return 0;
        }

        public override int OpenSpeaker()
        {
            SpeakerOpen = true;
            return 0;
        }

        public override int CloseSpeaker()
        {
            SpeakerOpen = false;
            return 0;
        }

        // members holds pairs (member id, speaking 0/1), as the SDK reports them.
        public void RaiseMemberVoice(int[] members)
        {
            pending.Enqueue(() => OnMemberVoice?.Invoke(members, members.Length / 2));
        }
    }
}
