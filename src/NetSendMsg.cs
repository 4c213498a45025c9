/*
 * Builds outgoing room-server messages as JSON; the voice member change carries the current user
 * id and the new voice member id.
 */
using System.Collections.Generic;
using LitJson;

// 发往房间服务器的消息
public class NetSendMsg
{
    //自己在语音房间里的成员 id，服务器转告房间里的人（用来显示谁在说话）
    public void Send_VoiceMemberIDChange(int memberID)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body.Add("userid", NetManager.Instance().userData.userid);
        body.Add("voiceMemberID", memberID);
        NetManager.Instance().SendRoomMessage(NetManager.ROOM_VOICE_MEMBER, JsonMapper.ToJson(body));
    }
}
