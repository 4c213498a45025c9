/*
 * Closes the friend chat page by destroying it after the click sound.
 */
using UnityEngine;

// 好友聊天（动态创建）
public class FriendChatDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        Destroy(gameObject);
    }
}
