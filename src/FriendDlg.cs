/*
 * The friend page is hidden on return, so it stays in the scene for reuse.
 */
using UnityEngine;

// 好友
public class FriendDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
