/*
 * Hides the login page on return after the click sound.
 */
using UnityEngine;

// 登录
public class LoginDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
