/*
 * Fills one achievement row from the shared achievement list and lets the player claim its reward.
 * ScrollCellIndex takes a list position, stores that entry's series value in id, and sets the
 * texts, reward icon, button sprite and progress bar from sprites held by the AchievementDlg on
 * Canvas/Achievement. OnClick_Get later finds the entry again by that stored id, so a row can only
 * claim after it has been bound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour {
    [SerializeField]
    private Text achName;
    [SerializeField]
    private Text content;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text progress;
    [SerializeField]
    private Image btn;
    [SerializeField]
    private Image icon;

    [SerializeField]
    private RectTransform progressBar;

    private int id;

    public void OnClick_Get()
    {
        // Looks the entry up by the stored series value, not by list position; if nothing matches,
        // the click does nothing.
        AchievementItemData curItem = NetManager.Instance().userData.GetAchievementItemDataByid(id);
        if (curItem == null) return;

        // An unfinished entry shows a prompt instead of sending, and an already awarded one is
        // ignored without a message.
        if (!curItem.isfinished)
        {
            CommonFunc.ShowMessage("请完成后再来领取",0,null);
            return;
        }
        if(curItem.isaward) {
            return;
        }
        WebSendMessage.Instance().SendActiveAchievementService(curItem.achievementid);
    }

    private void ScrollCellIndex(int idx) {
        GameObject dlgObj = GameObject.Find("Canvas/Achievement");
        if (dlgObj == null) return;
        List<AchievementItemData> achievementItemDataList = NetManager.Instance().userData.achievementItemDataList;
        // An index past the end of the list leaves the row showing whatever it held before.
        if (idx >= achievementItemDataList.Count) {
            return;
        }

        AchievementDlg dlgScript = dlgObj.GetComponent<AchievementDlg>();
        AchievementItemData curItem = achievementItemDataList[idx];
        id = curItem.series;
        achName.text = curItem.name;
        content.text = curItem.description;
        // The first positive reward among gold, stone and meili picks the icon and amount; if none
        // is positive, the honor text is shown as it is.
        if (curItem.gold > 0) {
            icon.sprite = dlgScript.gold;
            title.text = curItem.gold.ToString();
        }else if (curItem.stone > 0) {
            icon.sprite = dlgScript.diamond;
            title.text = curItem.stone.ToString();
        } else if (curItem.meili > 0) {
            icon.sprite = dlgScript.meili;
            title.text = curItem.meili.ToString();
        } else {
            icon.sprite = dlgScript.honor;
            title.text = curItem.honor;
        }

        if (curItem.isfinished) {
            if (curItem.isaward) {
                btn.sprite = dlgScript.drawn;
            }
            else {
                btn.sprite = dlgScript.undraw;
            }
            
        }else {
            btn.sprite = dlgScript.undone;
        }
        

        progress.text = string.Format("{0}/{1}", curItem.nownum, curItem.asknum);
        // Bar width runs from 50 at no progress to 296 when complete: nownum 3 of asknum 4 gives
        // 0.75, so 50 + 246 × 0.75 = 234.5. An asknum of 0 keeps the ratio at 0, and progress
        // beyond the target is capped at 1.
        float theDegree = 0f;
        if (curItem.asknum > 0) {
            theDegree = (float)curItem.nownum / curItem.asknum;
        }
        if (theDegree > 1.0f) theDegree = 1.0f;
        progressBar.sizeDelta = new Vector2(50 + 246 * theDegree, progressBar.sizeDelta.y);
    }
}
