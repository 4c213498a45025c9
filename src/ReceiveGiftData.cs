/*
 * Serializable gift event record holding sender, recipient and gift ids.
 */
using System;

// 房间内送礼消息：userid 送给 targetuserid
[Serializable]
public class ReceiveGiftData
{
    public int userid;
    public int targetuserid;
    public int giftid;
}
