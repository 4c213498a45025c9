/*
 * Shows a prompt when the player lacks gold for a room, offering recharge, an ad or a free gold
 * claim, and each button hides the dialog before acting. Each activation requests the ad count.
 * RefreshFreeGet labels and enables the free button from adFreeGoldcount in userData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class NotEnoughGoldDlg : MonoBehaviour
{
    [SerializeField]
    private Text textNeed;
    [SerializeField]
    private Text textGetFree;
    [SerializeField]
    private Button btnGetFree;

    private void OnEnable()
    {
        WebSendMessage.Instance().SendAdGetCount();
    }
    private void Start()
    {
        RefreshFreeGet();
    }

    public void OnClick_Close()
    {
        gameObject.SetActive(false);
    }

    public void OnClick_Recharge()
    {
        gameObject.SetActive(false);
        CommonFunc.ShowExchangeDiamondDlg();
    }

    public void OnClick_PlayAd()
    {
        gameObject.SetActive(false);
        WebSendMessage.Instance().SendAdCanGetGold();
    }

    public void OnClick_GetFree()
    {
        gameObject.SetActive(false);
        WebSendMessage.Instance().SendGetFreeGold();
    }

    public void Refresh(int nNeedGold)
    {
        // If the dialog was hidden, activating it runs OnEnable, which sends the count request
        // before the text is set.
        gameObject.SetActive(true);
        textNeed.text = string.Format("此房间需要拥有<color=#0098d7ff>{0}</color>金币才能游戏", nNeedGold);
        RefreshFreeGet();
    }

    public void RefreshFreeGet()
    {
        int nCount = NetManager.Instance().userData.adFreeGoldcount;
        if(nCount > 0)
        {
            textGetFree.text = string.Format("({0})免费领取", nCount);
        } else
        {
            textGetFree.text = "";
        }
        // A count of 0 leaves the label blank and disables the button, while a count of 2 gives
        // (2) before the label text.
        btnGetFree.interactable = nCount > 0;
    }
}
