/*
 * Return button handler: plays the click sound, hides this page and reactivates the Hall and
 * HallBottom panels under Canvas.
 */
using UnityEngine;

// 其他玩家信息页
public class OtherPlayerDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);

        Transform temp = GameObject.Find("Canvas").transform;
        temp.Find("Hall").gameObject.SetActive(true);
        temp.Find("HallBottom").gameObject.SetActive(true);
    }
}
