using UnityEngine;

// 客服
public class SupportDlg : MonoBehaviour
{
    /// <summary>
    /// Return button plays the click sound and only hides this page.
    /// </summary>
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
