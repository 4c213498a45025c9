/*
 * Return button for the shop, which can be open either as its own Shop scene or as a panel under
 * the hall Canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// 商城页
public class ShopDlg : MonoBehaviour
{
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        // 独立的 Shop 场景回到大厅场景
        if (SceneManager.GetActiveScene().name == "Shop")
        {
            SceneManager.LoadScene("Hall");
            return;
        }
        // Panel case: hide the shop and reactivate the Hall and HallBottom panels.
        gameObject.SetActive(false);

        Transform temp = GameObject.Find("Canvas").transform;
        temp.Find("Hall").gameObject.SetActive(true);
        temp.Find("HallBottom").gameObject.SetActive(true);
    }
}
