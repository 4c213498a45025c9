/*
 * Return button plays the click sound and only hides this page.
 */
using UnityEngine;

// 推荐战绩
public class RecommendRecordDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);
    }
}
