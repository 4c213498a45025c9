/*
 * Return button plays the click sound and only hides this page.
 */
using UnityEngine;

// 注册
public class RegisterDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
