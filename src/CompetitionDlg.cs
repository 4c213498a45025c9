/*
 * Competition list screen that fetches the race list from the server and keeps each row's
 * countdown current. Enabling it requests the list after 0.25 s and starts a loop that calls
 * RefreshTime on every CompetitionItem under the scroll content every 10 s. Refresh rebuilds the
 * scroll view to the current competitionInfoList size, and ShowAskSignUpDlg stores the chosen race
 * so the sign-up confirmation knows what to send.
 */
using System.Collections;
using System.Collections.Generic;
using SG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
/// <summary>
/// 比赛界面
/// </summary>
public class CompetitionDlg : MonoBehaviour
{
    [SerializeField]
    private GameObject detail;
    [SerializeField]
    private GameObject schedule;
    [SerializeField]
    private GameObject askSignUp;

    public Sprite[] sprItemBg;

    /// <summary>
    /// Cached so the refresh loop reuses one wait object on every cycle.
    /// </summary>
    private WaitForSeconds wait10sec = new WaitForSeconds(10);
    private CompetitionInfo curInfo;

    void OnEnable()
    {
        Invoke("OnDragDownEnd", 0.25f);
        StartCoroutine(RefreshTimeLeft());
    }
    void OnDisable()
    {
        StopCoroutine(RefreshTimeLeft());
    }

    // Use this for initialization
    void Start()
    {
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// 返回按钮点击
    /// </summary>
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        // Back closes an open detail panel first, then an open schedule panel, and only with both
        // closed resets the competition data and returns to the Hall scene.
        if (detail.activeSelf)
        {
            detail.SetActive(false);
            return;
        }
        if (schedule.activeSelf)
        {
            schedule.SetActive(false);
            return;
        }
        NetManager.Instance().userData.ResetCompetitionData();
        NetManager.Instance().userData.ResetCompetitionData();
        SceneManager.LoadScene("Hall");
    }

    /// <summary>
    /// 弹出框，确定按钮点击
    /// </summary>
    public void OnClick_AskSignUpDlgConfirm()
    {
        // Payment type is 2 when a stone fee is set, else 1 for a gold fee, else 0; stone wins if
        // both are set. It reads the race stored by ShowAskSignUpDlg.
        int idStoneOrGold = 0;
        if (curInfo.raceInfo.signcoststone > 0)
        {
            idStoneOrGold = 2;
        }
        else if (curInfo.raceInfo.signcostgold>0)
        {
            idStoneOrGold = 1;
        }

        WebSendMessage.Instance().SendSignUpRaceService(curInfo.raceInfo.raceid, idStoneOrGold);
        AudioManager.Instance().PlayBtnClick();
        askSignUp.SetActive(false);
    }

    /// <summary>
    /// 弹出框，取消点击
    /// </summary>
    public void OnClick_AskSignUpDlgCancel()
    {
        AudioManager.Instance().PlayBtnClick();
        askSignUp.SetActive(false);
    }

    /// <summary>
    /// 显示请求报名弹出框
    /// </summary>
    /// <param name="c"></param>
    public void ShowAskSignUpDlg(CompetitionInfo c)
    {

        curInfo = c;
        askSignUp.SetActive(true);
        Transform child = askSignUp.transform.Find("TextContent");
        // The prompt text follows the same stone-then-gold order as the confirm handler.
        if (curInfo.raceInfo.signcoststone > 0)
        {
            child.GetComponent<Text>().text = string.Format("需要花费{0}钻石，确定报名？", curInfo.raceInfo.signcoststone);
        }
        else if (curInfo.raceInfo.signcostgold>0)
        {
            child.GetComponent<Text>().text = string.Format("需要花费{0}金币，确定报名？", curInfo.raceInfo.signcostgold);
        }
        else
        {
            child.GetComponent<Text>().text = "不需要花费任何钻石、金币，确定报名？";
        }
    }

    /// <summary>
    /// 刷新页面
    /// </summary>
    public void Refresh()
    {
        Transform scrollRoot = transform.Find("Loop Vertical Scroll Rect");
        // Clearing before the new totalCount is set makes the scroll rebuild its rows for the new
        // list length.
        scrollRoot.GetComponent<InitOnStart>().ClearScrollView();
        scrollRoot.GetComponent<LoopVerticalScrollRect>().totalCount = NetManager.Instance().userData.competitionInfoList.Count;
        scrollRoot.GetComponent<InitOnStart>().Refresh();
    }

    /// <summary>
    /// 每隔10秒刷新一次列表中的剩余时间
    /// </summary>
    /// <returns></returns>
    IEnumerator RefreshTimeLeft()
    {
        // Runs while the dialog is active, waiting 10 s before each pass; children without a
        // CompetitionItem are skipped.
        while (gameObject.activeSelf)
        {
            yield return wait10sec;
            Transform scrollRoot = transform.Find("Loop Vertical Scroll Rect/Content");
            for (int i = 0; i < scrollRoot.childCount; i++)
            {
                CompetitionItem item = scrollRoot.GetChild(i).GetComponent<CompetitionItem>();
                if (item != null)
                {
                    item.RefreshTime();
                }
            }
        }
    }

    /// <summary>
    /// 到顶端刷新
    /// </summary>
    public void OnDragDownEnd() {
        // Pulling past either end of the list requests the same full race list.
        WebSendMessage.Instance().SendGetRaceListService();
    }

    /// <summary>
    /// 到底端刷新
    /// </summary>
    public void OnDragUpEnd()
    {
        WebSendMessage.Instance().SendGetRaceListService();
    }
}
