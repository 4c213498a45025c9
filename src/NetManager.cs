using System;
using System.Net.Sockets;
using System.Text;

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

    public UserData userData = new UserData();
    public SystemConfigData systemConfigData = new SystemConfigData();
    public NetLoudspeaker netLoudspeaker = new NetLoudspeaker();
    public NetRecvMsg netRecvMsg = new NetRecvMsg();
    public NetSendMsg netSendMsg = new NetSendMsg();

    public bool joinRoomMode;    //从别的大厅过来，快速加入房间
    public bool jumpMode;        //跟随进入 curRoomData 的房间
    public bool enterRecordMode; //回到大厅后打开战绩页

    public void CheckClient()
    {
        throw new NotImplementedException();
    }

    public void CheckLoudspeakerClient()
    {
        throw new NotImplementedException();
    }

    public void JumpIntoRoomForNormalMode(int gameId, int roomId, string password)
    {
        throw new NotImplementedException();
    }

    public void RecoverGame()
    {
        throw new NotImplementedException();
    }

    public void RequestLeaveRoom()
    {
        throw new NotImplementedException();
    }

    public void ResetAllClient()
    {
        throw new NotImplementedException();
    }

    TcpClient roomClient;   //房间服务器连接

    //进入房间后连接房间服务器（curRoomData）
    public void ConnectRoom()
    {
        throw new NotImplementedException();
    }

    //不在房间里（单机游戏）时不发送
    public void SendMsgByRoom(string message)
    {
        if (roomClient == null || !roomClient.Connected)
        {
            return;
        }
        byte[] data = Encoding.UTF8.GetBytes(message + "\n");
        roomClient.GetStream().Write(data, 0, data.Length);
    }
}
