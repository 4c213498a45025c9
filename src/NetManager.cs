/*
 * Keeps the shared client state and the room-server connection. ConnectRoom opens a TCP socket
 * whose background thread reads newline-framed lines into netRecvMsg. A persistent
 * NetManagerRunner drains them every frame on the main thread through DispatchRoomMessages. Server
 * gift and voice messages are handled here, and a game-start message loads the game scene and
 * buffers messages until a game control exists. Everything else goes to whichever game control is
 * in the scene. Outgoing messages are JSON objects with a code and a JSON-encoded body string, and
 * they are dropped while no connection is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

// 网络管理：用户数据、系统配置、房间连接
public class NetManager
{
    private static NetManager instance;
    public static NetManager Instance()
    {
        if (instance == null)
        {
            instance = new NetManager();
        }
        return instance;
    }

    //服务器地址（默认本机，主机程序的命令行可改）
    public static string webServerUrl = "http://127.0.0.1:8080/";
    public static string roomServerHost = "127.0.0.1";
    public static int roomServerPort = 9090;

    //房间消息码（游戏消息 201/202/203... 由游戏自己处理）
    public const int ROOM_RECOVER = 100;        //客户端：要当前游戏的快照；服务器：快照
    public const int ROOM_ENTER = 101;          //客户端：进入房间
    public const int ROOM_LEAVE = 102;          //客户端：离开房间
    public const int ROOM_VOICE_MEMBER = 103;   //语音成员 id：客户端上报，服务器转告房间里的人
    public const int ROOM_GIFT = 104;           //送礼：客户端发出，服务器转告房间里的人
    /// <summary>
    /// When a server message with this code arrives outside a game scene, the game scene is loaded
    /// and messages are buffered starting with this one.
    /// </summary>
    public const int ROOM_GAME_START = 201;     //游戏开始（地图）

    /// <summary>
    /// A curRoomData.roomid above zero means the user is in a room; several methods below test it.
    /// </summary>
    public UserData userData = new UserData();
    public SystemConfigData systemConfigData = new SystemConfigData();
    public NetLoudspeaker netLoudspeaker = new NetLoudspeaker();
    public NetRecvMsg netRecvMsg = new NetRecvMsg();
    public NetSendMsg netSendMsg = new NetSendMsg();

    public bool joinRoomMode;    //从别的大厅过来，快速加入房间
    public bool jumpMode;        //跟随进入 curRoomData 的房间
    public bool enterRecordMode; //回到大厅后打开战绩页

    /// <summary>
    /// Replaced on each connect; the reader thread compares its own client with this field and
    /// stops once they differ.
    /// </summary>
    TcpClient roomClient;   //房间服务器连接
    NetManagerRunner runner; //在主线程处理收到的消息
    /// <summary>
    /// Non-null means buffering: every dispatched message is queued until a game control is found,
    /// then replayed in order.
    /// </summary>
    List<string> gameStartMessages; //游戏场景加载中，先收下的游戏消息

    //回到前台：房间连接断了就重连；游戏中再要一次快照
    public void CheckClient()
    {
        if (userData.curRoomData.roomid <= 0)
        {
            return;
        }
        if (roomClient == null || !roomClient.Connected)
        {
            // Reconnecting comes first, because RecoverGame's send is dropped while disconnected.
            ConnectRoom();
        }
        if (FindGameControl() != null)
        {
            RecoverGame();
        }
    }

    //回到前台：喇叭接着播放排队的消息
    public void CheckLoudspeakerClient()
    {
        netLoudspeaker.PlayLouder();
    }

    //跟随好友进入他的房间（普通模式）：回到大厅，由大厅按 curRoomData 加入
    public void JumpIntoRoomForNormalMode(int gameId, int roomId, string password)
    {
        // Leaves the current room while its connection is still open, then builds the target room
        // data for the Hall scene to join.
        RequestLeaveRoom();
        userData.competitionMode = false;
        userData.gameid = gameId;
        userData.curRoomData = new RoomData();
        userData.curRoomData.roomid = roomId;
        userData.curRoomData.password = password;
        jumpMode = true;
        SceneManager.LoadScene("Hall");
    }

    //向服务器要当前游戏的快照（服务器回 100）
    public void RecoverGame()
    {
        SendRoomCode(ROOM_RECOVER, "playerId", userData.userid);
    }

    //离开房间：告诉房间服务器，退出语音房间，断开连接，清掉房间数据
    public void RequestLeaveRoom()
    {
        if (userData.curRoomData.roomid > 0)
        {
            // Sent before the CloseRoom below, because SendMsgByRoom drops everything once the
            // socket is closed.
            SendRoomCode(ROOM_LEAVE, "userid", userData.userid);
        }
        if (GVoiceController.Instance() != null)
        {
            GVoiceController.Instance().QuitRoom();
        }
        CloseRoom();
        userData.curRoomData = new RoomData();
        // Cleared in place, so any other holder of this list object sees it empty too.
        userData.roomMemberDataList.Clear();
    }

    //退出账号：断开所有连接
    public void ResetAllClient()
    {
        CloseRoom();
        netRecvMsg.ResetAllRecv();
    }

    //进入房间后连接房间服务器（curRoomData），并告诉它谁进了哪个房间
    public void ConnectRoom()
    {
        // Closes any old socket first, which ends the old reader and drops buffered game-start
        // messages.
        CloseRoom();
        if (runner == null)
        {
            // Created once and kept across scene loads, so dispatching continues in every scene.
            GameObject go = new GameObject("NetManager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<NetManagerRunner>();
        }
        TcpClient client = new TcpClient();
        client.NoDelay = true;
        // Blocks until the socket opens; a failed connect throws out of ConnectRoom.
        client.Connect(roomServerHost, roomServerPort);
        roomClient = client;
        // The lambda captures this client rather than the field, so the reader can tell when it
        // has been replaced.
        Thread reader = new Thread(() => ReadRoom(client));
        reader.IsBackground = true;
        reader.Start();

        Dictionary<string, object> body = new Dictionary<string, object>();
        body.Add("userid", userData.userid);
        body.Add("roomid", userData.curRoomData.roomid);
        SendRoomMessage(ROOM_ENTER, JsonMapper.ToJson(body));
    }

    //不在房间里（单机游戏）时不发送
    public void SendMsgByRoom(string message)
    {
        if (roomClient == null || !roomClient.Connected)
        {
            return;
        }
        // The trailing newline frames each message, matching the line-based reading used for
        // incoming data.
        byte[] data = Encoding.UTF8.GetBytes(message + "\n");
        roomClient.GetStream().Write(data, 0, data.Length);
    }

    public void SendRoomMessage(int code, string body)
    {
        // The body is already JSON text and is embedded as a string value, so it travels
        // double-encoded.
        Dictionary<string, object> message = new Dictionary<string, object>();
        message.Add("code", code);
        message.Add("body", body);
        SendMsgByRoom(JsonMapper.ToJson(message));
    }

    void SendRoomCode(int code, string key, int value)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        // SendRoomCode(ROOM_LEAVE, "userid", 7) writes the line
        // {"code":102,"body":"{\"userid\":7}"}.
        body.Add(key, value);
        SendRoomMessage(code, JsonMapper.ToJson(body));
    }

    void CloseRoom()
    {
        if (roomClient != null)
        {
            roomClient.Close();
            roomClient = null;
        }
        // Messages buffered for a game that never loaded are discarded here.
        gameStartMessages = null;
    }

    //后台线程：每行一条消息，交给主线程
    void ReadRoom(TcpClient client)
    {
        try
        {
            StreamReader reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
            string line;
            // ReadLine returns null when the stream ends; the client check stops an old reader
            // from delivering after a reconnect.
            while ((line = reader.ReadLine()) != null && client == roomClient)
            {
                // Only enqueues; parsing and game calls happen on the main thread.
                netRecvMsg.AddRecv(line);
            }
        }
        catch (Exception)
        {
            //连接被关闭
        }
        finally
        {
            client.Close();
        }
    }

    //主线程：处理收到的房间消息
    public void DispatchRoomMessages()
    {
        // New messages are handled first and may start a buffer; the buffer is replayed once a
        // game control exists.
        foreach (string message in netRecvMsg.TakeAllRecv())
        {
            DispatchRoomMessage(message);
        }
        if (gameStartMessages != null && FindGameControl() != null)
        {
            List<string> messages = gameStartMessages;
            // Cleared before replaying, so these messages reach the game directly instead of being
            // queued again.
            gameStartMessages = null;
            foreach (string message in messages)
            {
                DispatchRoomMessage(message);
            }
        }
    }

    void DispatchRoomMessage(string message)
    {
        JsonData json = null;
        // Lines not starting with a brace skip parsing and the server-code checks, and go straight
        // to the buffer or the game.
        if (message.StartsWith("{"))
        {
            try
            {
                json = JsonMapper.ToObject(message);
            }
            catch (JsonException)
            {
                return;//不是JSON的行丢掉
            }
        }
        // Only objects with fromserver true and a code are matched against the room codes; other
        // JSON passes on unchanged.
        if (json != null && json.ContainsKey("fromserver") && (bool)json["fromserver"] && json.ContainsKey("code"))
        {
            switch ((int)json["code"])
            {
                case ROOM_GIFT:
                    // Gift messages are consumed here and never reach the game.
                    PlayGift(JsonMapper.ToObject<ReceiveGiftData>((string)json["body"]));
                    return;
                case ROOM_VOICE_MEMBER:
                    JsonData voice = JsonMapper.ToObject((string)json["body"]);
                    // Every member with the matching userid gets the voice id; if none matches,
                    // nothing changes.
                    foreach (RoomMemberData member in userData.roomMemberDataList)
                    {
                        if (member.userid == (int)voice["userid"])
                        {
                            member.voiceMemberID = (int)voice["voiceMemberID"];
                        }
                    }
                    return;
                case ROOM_GAME_START:
                    //房间里的游戏开始了：进入游戏场景，场景好了再把消息交给它
                    if (FindGameControl() == null && gameStartMessages == null)
                    {
                        gameStartMessages = new List<string>();
                        CatanIsland.GameSettingControl.Instance().mode = GameMode.Online;
                        CatanIsland.GameSettingControl.Instance().playerNum = userData.roomMemberDataList.Count;
                        SwitchScene.nextSceneName = "CatanIsland";
                        SceneManager.LoadScene("Switch");
                    }
                    // Breaking into the buffering below makes this game-start message the first
                    // one the new game receives; if a game control already exists, it goes
                    // straight to it.
                    break;
            }
        }
        // While buffering, every message not consumed above is kept in arrival order.
        if (gameStartMessages != null)
        {
            gameStartMessages.Add(message);
            return;
        }
        // With no game control in the scene, the message is dropped.
        MonoBehaviour control = FindGameControl();
        if (control is CatanIsland.GameControl)
        {
            ((CatanIsland.GameControl)control).ReceiveMessage(message);
        }
        else if (control is AlvaraBaseGameControl)
        {
            ((AlvaraBaseGameControl)control).ReceiveMessage(message);
        }
    }

    //自己送的礼物从送礼框飞出，别人送的从送礼人飞出
    void PlayGift(ReceiveGiftData gift)
    {
        MonoBehaviour control = FindGameControl();
        if (control is CatanIsland.GameControl)
        {
            // Own gifts and other players' gifts call different animations on the game control;
            // with no game control, nothing plays.
            if (gift.userid == userData.userid)
            {
                ((CatanIsland.GameControl)control).PlaySendGift(gift);
            }
            else
            {
                ((CatanIsland.GameControl)control).PlayCatanGiftAnim(gift);
            }
        }
        else if (control is AlvaraBaseGameControl)
        {
            if (gift.userid == userData.userid)
            {
                ((AlvaraBaseGameControl)control).PlaySendGift(gift);
            }
            else
            {
                ((AlvaraBaseGameControl)control).PlayCatanGiftAnim(gift);
            }
        }
    }

    //当前场景的游戏
    MonoBehaviour FindGameControl()
    {
        // The CatanIsland control is preferred, the Alvara one is the fallback, and null means no
        // game scene is loaded.
        MonoBehaviour control = UnityEngine.Object.FindObjectOfType<CatanIsland.GameControl>();
        if (control == null)
        {
            control = UnityEngine.Object.FindObjectOfType<AlvaraBaseGameControl>();
        }
        return control;
    }
}

// 房间消息在主线程处理（不随场景销毁）
public class NetManagerRunner : MonoBehaviour
{
    void Update()
    {
        // Runs once per frame on the main thread, so received messages are handled within a frame
        // of arriving.
        NetManager.Instance().DispatchRoomMessages();
    }
}
