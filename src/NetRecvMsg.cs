using System.Collections.Generic;

// 收到但还未处理的房间消息
public class NetRecvMsg
{
    public List<string> recvMsgList = new List<string>();

    public void ResetAllRecv()
    {
        recvMsgList.Clear();
    }
}
