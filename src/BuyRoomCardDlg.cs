/*
 * Dialog for buying room cards with gold, or closing to watch an ad instead. Quantity and unit
 * price come from roomCardData in the shared user data; OnEnable resets the quantity to 1, Refresh
 * shows the total cost, and OnClick_Buy sends the purchase.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 购买局卡对话框
/// </summary>
public class BuyRoomCardDlg : MonoBehaviour
{
    [SerializeField]
    private Text textGold;
    /// <summary>
    /// 局卡数量显示
    /// </summary>
    [SerializeField]
    private Text textDetail;
    /// <summary>
    /// 局卡数量输入
    /// </summary>
    [SerializeField]
    private InputField inputField;

    void OnEnable()
    {
        inputField.text = "1";
        // Shows the unit price each time the dialog opens, alongside the quantity reset to 1.
        textDetail.text = string.Format("价格：{0}金币", NetManager.Instance().userData.roomCardData.goldnum);
    }
    /// <summary>
    /// 关闭
    /// </summary>
    public void OnClick_Close()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 购买点击
    /// </summary>
    public void OnClick_Buy()
    {
        int goodsId = NetManager.Instance().userData.roomCardData.id;
        int num = 0;
        if (!string.IsNullOrEmpty(inputField.text))
        {
            num = int.Parse(inputField.text);
        }
        // Empty input counts as 0 and is rejected with a prompt, as is any negative number, so no
        // request is sent.
        if (num <= 0)
        {
            CommonFunc.ShowMessage("输入的局卡数量需要大于0！", 0, null);
            return;
        }
        WebSendMessage.Instance().SendBuyGoodsService(goodsId, num);
    }

    /// <summary>
    /// 观看视频点击
    /// </summary>
    public void OnClick_PlayAd()
    {
        gameObject.SetActive(false);
        CommonFunc.PlayAdsInHall();
    }

    /// <summary>
    /// 刷新输入内容
    /// </summary>
    public void Refresh()
    {
        int num = 0;
        if (!string.IsNullOrEmpty(inputField.text))
        {
            num = int.Parse(inputField.text);
        }
        // Total cost is quantity times unit price: 3 cards at 10 gold each shows 30.
        textGold.text = string.Format("需要消耗的金币：{0}\u0003", num * NetManager.Instance().userData.roomCardData.goldnum);
    }
}
