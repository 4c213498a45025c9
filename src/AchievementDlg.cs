/*
 * Shows the player's achievement list. Enabling the panel asks the server for every achievement,
 * Refresh reads the stored list to show the finished count and size the scrolling list, and Return
 * hides the panel and shows the hall again.
 */
using System.Collections.Generic;
using SG;
using UnityEngine;
using UnityEngine.UI;

public class AchievementDlg : MonoBehaviour
{
    [SerializeField]
    private Text total;
    public Sprite undraw;
    public Sprite drawn;
    public Sprite undone;
    public Sprite gold;
    public Sprite diamond;
    public Sprite meili;
    public Sprite honor;



    void OnEnable()
    {
        // Runs each time the panel becomes active, so the list is requested again on every open.
        WebSendMessage.Instance().SendGetAllUserAchievementService();

    }

    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        gameObject.SetActive(false);

        Transform temp = GameObject.Find("Canvas").transform;
        temp.Find("Hall").gameObject.SetActive(true);
        temp.Find("HallBottom").gameObject.SetActive(true);
    }


    public void Refresh()
    {
        List<AchievementItemData> achievementItemDataList = NetManager.Instance().userData.achievementItemDataList;

        int finishedNum = 0;
        for (int i = 0; i < achievementItemDataList.Count; i++)
        {
            if (achievementItemDataList[i].isfinished)
            {
                finishedNum++;
            }
        }

        // Shows finished over total in green; for example, 3 finished of 10 gives 3/10.
        total.text = string.Format("达成的成就：<color=#00FF2AFF>{0}/{1}</color>", finishedNum, achievementItemDataList.Count);


        Transform content = transform.Find("ImageBg/Loop Vertical Scroll Rect");
        // Set before the InitOnStart refresh so the rebuild uses the new count.
        content.GetComponent<LoopVerticalScrollRect>().totalCount = achievementItemDataList.Count;
        content.GetComponent<InitOnStart>().Refresh();
    }
}
