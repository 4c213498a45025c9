/*
 * Switches between the hall pages that sit beside the bottom bar under the same parent, and opens
 * the achievement page over them.
 */
using UnityEngine;

// 大厅底部栏：切换页面
public class HallBottomDlg : MonoBehaviour
{
    // 各页面在 Canvas 下的名字，按 HallPageEnum 的顺序
    static readonly string[] pageNames = { "Hall", "Rank", "Shop", "Friend", "Personal" };

    private HallPageEnum showingPage = HallPageEnum.hall;

    // 显示这一页，隐藏其他页（场景里没有的页面跳过）
    public HallPageEnum ShowingPage
    {
        get { return showingPage; }
        set
        {
            showingPage = value;
            // Each name's index is compared with the enum value: shop (2) activates Shop and hides
            // every other page present.
            for (int i = 0; i < pageNames.Length; i++)
            {
                Transform page = transform.parent.Find(pageNames[i]);
                if (page != null)
                {
                    page.gameObject.SetActive(i == (int)value);
                }
            }
        }
    }

    // 成就页盖住大厅和底部栏，返回时再显示它们
    public void OnClick_Achievement()
    {
        AudioManager.Instance().PlayBtnClick();
        Transform canvas = transform.parent;
        // Only the Hall page and this bar are hidden; other pages keep their state.
        canvas.Find("Hall").gameObject.SetActive(false);
        gameObject.SetActive(false);
        canvas.Find("Achievement").gameObject.SetActive(true);
    }
}
