/*
 * Queues incoming room message strings across threads; each method locks the list itself, so adds
 * and drains never interleave.
 */
using System.Collections.Generic;

// 收到但还未处理的房间消息（后台线程放入，主线程取出）
public class NetRecvMsg
{
    public List<string> recvMsgList = new List<string>();

    public void AddRecv(string message)
    {
        lock (recvMsgList)
        {
            recvMsgList.Add(message);
        }
    }

    public List<string> TakeAllRecv()
    {
        lock (recvMsgList)
        {
            // Copy and clear share one lock, so no message is lost between them.
            List<string> messages = new List<string>(recvMsgList);
            recvMsgList.Clear();
            return messages;
        }
    }

    public void ResetAllRecv()
    {
        lock (recvMsgList)
        {
            recvMsgList.Clear();
        }
    }
}
