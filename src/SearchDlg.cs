/*
 * Return button plays the click sound and only hides this page.
 */
using UnityEngine;

// 搜索
public class SearchDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
