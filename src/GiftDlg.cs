using System;
using UnityEngine;

// 送礼对话框
public class GiftDlg : MonoBehaviour
{
    public void ShowDialogGift(int playerId)
    {
        throw new NotImplementedException();
    }

    public void StartCatanSendGiftAnim(Vector3 aimPosition, int giftid)
    {
        throw new NotImplementedException();
    }
}
