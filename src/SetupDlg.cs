/*
 * Return button plays the click sound and only hides this page.
 */
using UnityEngine;

// 设置
public class SetupDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
