/*
 * Shows Url in the child Text named "Url"; the return button plays the click sound, reactivates
 * transCall when set, and destroys this dialog.
 */
using UnityEngine;
using UnityEngine.UI;

// 网页（规则介绍等）：打开 Url，返回时重新显示 transCall
public class WebViewDlg_New : MonoBehaviour
{
    public string Url;
    public Transform transCall; // 关闭后重新显示的界面

    // 创建后由调用者设置 Url，下一帧开始显示
    void Start()
    {
        transform.Find("Url").GetComponent<Text>().text = Url;
    }

    public void ReturnBtnClick()
    {
        AudioManager.Instance().PlayBtnClick();
        if (transCall != null)
        {
            transCall.gameObject.SetActive(true);
        }
        Destroy(gameObject);
    }
}
