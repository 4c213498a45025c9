/*
 * Hides the game detail page on return after the click sound.
 */
using UnityEngine;

// 游戏详情
public class GameDetailsDlg : MonoBehaviour
{
    public void Onclick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
