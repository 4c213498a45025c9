/*
 * Records who a gift is for and sends the chosen gift to the room server. It also flies the local
 * player's own gift from its button. Nothing is animated on click; the relayed ROOM_GIFT message
 * that NetManager dispatches drives the animation.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// 送礼对话框：子节点 0 是礼物面板，面板上的 Gift1、Gift2 ... 是礼物按钮
public class GiftDlg : MonoBehaviour
{
    int targetUserId;   //送给谁

    public void ShowDialogGift(int playerId)
    {
        targetUserId = playerId;
        gameObject.SetActive(true);
    }

    //送出礼物：经房间服务器转告房间里的人，收到后再播放动画
    public void OnClick_Gift(int giftid)
    {
        ReceiveGiftData gift = new ReceiveGiftData();
        gift.userid = NetManager.Instance().userData.userid;
        gift.targetuserid = targetUserId;
        gift.giftid = giftid;
        // The dialog stays open after sending.
        NetManager.Instance().SendRoomMessage(NetManager.ROOM_GIFT, JsonMapper.ToJson(gift));
    }

    public void OnClick_Close()
    {
        gameObject.SetActive(false);
    }

    //自己送的礼物从礼物按钮飞到对方头像
    public void StartCatanSendGiftAnim(Vector3 aimPosition, int giftid)
    {
        // Needs a button named Gift plus the id under the first child, for example Gift3 for id 3.
        Transform giftButton = transform.GetChild(0).Find("Gift" + giftid);
        GiftAnimUtil.Instance().PlayReceiveGiftAnim(giftButton.position, aimPosition, giftid);
    }
}
