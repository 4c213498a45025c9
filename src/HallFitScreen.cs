/*
 * Resizes and shifts hall UI panels for a tall screen layout, given the root transform that holds
 * them. Top bars are set to 148 units high and the bottom bar to 138. Several scroll areas have
 * their top anchor lowered by a share of the parent's height. Every Find except the hall grid's is
 * used without a null check, so each named child must exist.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 分享界面fit for iphoneX
/// </summary>
public class HallFitScreen {
    private const float imageTopHeight = 148f;
    public static void FitiPhoneX(Transform transform)
    {
        #region 分享界面
        //bottom
        var temRec = transform.Find("HallBottom").GetComponent<RectTransform>();
        // An x of 0 makes the width equal to the span between the horizontal anchors, so only the
        // height is fixed.
        temRec.sizeDelta = new Vector2(0, 138f);

        // hall
        temRec = transform.Find("Hall/Top/ImageBG").GetComponent<RectTransform>();
        temRec.sizeDelta = new Vector2(0, imageTopHeight);
        //scroll view
        temRec = transform.Find("Hall/ScrollView").GetComponent<RectTransform>();
        // (6.63-6.22)/11.5
        temRec.anchorMax += Vector2.down * 0.042f;

        //Room
        temRec = transform.Find("Room/ImageTop").GetComponent<RectTransform>();
        temRec.sizeDelta = new Vector2(0, imageTopHeight);
        temRec = transform.Find("Room/PlayerInfoRoot").GetComponent<RectTransform>();
        // offsetMax sets the top-right corner relative to the top-right anchor: the top edge sits
        // 332 units below it and the right edge lies on it.
        temRec.offsetMax = new Vector2(0, -332f);

        //Personal
        temRec = transform.Find("Personal/Top").GetComponent<RectTransform>();
        temRec.sizeDelta = new Vector2(0, imageTopHeight);
        temRec = transform.Find("Personal/Scroll View").GetComponent<RectTransform>();
        // Adding to anchorMax lowers the top anchor by that share of the parent, so 0.01 moves a
        // top at 1.0 to 0.99. Because += is relative, calling FitiPhoneX twice shifts these panels
        // twice.
        temRec.anchorMax += Vector2.down * 0.01f;


        //Rank
        temRec = transform.Find("Rank/ImageTop").GetComponent<RectTransform>();
        temRec.sizeDelta = new Vector2(0, imageTopHeight);

        //Record
        temRec = transform.Find("RecordInfo/ImageBG").GetComponent<RectTransform>();
        temRec.sizeDelta = new Vector2(0, imageTopHeight);

        //content
        Transform gridTran = transform.Find("Hall/ScrollView/Content");
        // The hall grid is optional; when present, its cell spacing is removed.
        if(gridTran != null)
        {
            gridTran.GetComponent<GridLayoutGroup>().spacing = Vector2.zero;
        }
        #endregion

        #region 活动目前尺寸都是iPhoneX，所以不能集成到上面那个代码
        //Achievement
        temRec = transform.Find("Achievement/Top").GetComponent<RectTransform>();
        temRec.sizeDelta = new Vector2(0, imageTopHeight);

        temRec = transform.Find("Achievement/ImageBg").GetComponent<RectTransform>();
        // Keeps the current x and places the top 148 + 22 = 170 units below the anchor, leaving 22
        // units under the 148-unit top bar.
        temRec.offsetMax = new Vector2(temRec.offsetMax.x, -imageTopHeight - 22f);
        #endregion

        #region 竞赛iPhonex,其他规格视觉未给出具体修改方案
        //Competition
        temRec = transform.Find("Competition/ImageTitleBg").GetComponent<RectTransform>();
        temRec.sizeDelta = new Vector2(0, imageTopHeight);
        temRec = transform.Find("Competition/Loop Vertical Scroll Rect").GetComponent<RectTransform>();
        // 11.5 (6.16-6.04)
        temRec.anchorMax += Vector2.down * 0.04f;
        temRec = transform.Find("Competition/Detail Scroll View").GetComponent<RectTransform>();
        // 11.5 (6.16-6.04)
        temRec.anchorMax += Vector2.down * 0.04f;
        temRec = transform.Find("Competition/Schedule").GetComponent<RectTransform>();
        // 11.5 (6.16-6.04)
        temRec.anchorMax += Vector2.down * 0.04f;
        #endregion
    }
}
