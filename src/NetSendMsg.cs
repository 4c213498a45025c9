using System;

// 发往房间服务器的消息
public class NetSendMsg
{
    public void Send_VoiceMemberIDChange(int memberID)
    {
        throw new NotImplementedException();
    }
}
