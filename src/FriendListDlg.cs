/*
 * Closes the friend list by destroying it after the click sound.
 */
using UnityEngine;

// 好友列表（动态创建）
public class FriendListDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        Destroy(gameObject);
    }
}
