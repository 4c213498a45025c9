/*
 * Displays one race in the competition list and turns its action button into sign-up, compete,
 * watch, claim-reward or finished, depending on the race's current step and the player's entry.
 * ScrollCellIndex binds the row to a position in competitionInfoList, finds the current step, the
 * player's status and reward eligibility, and caches the CompetitionDlg three levels up for icons
 * and backgrounds. The stored id, endTime, bProcessing and actionType are read later by
 * RefreshTime and the click handlers, so those act on the race last bound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// 显示赛事列表中的单个项目
/// </summary>
public class CompetitionItem : MonoBehaviour
{
    [SerializeField]
    private Image imageBg;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text stopTime;
    [SerializeField]
    private Text process;
    [SerializeField]
    private Text myStatus;
    [SerializeField]
    private Text myRow;

    [SerializeField]
    private GameObject btnSchedule;
    [SerializeField]
    private Button btnAction;
    [SerializeField]
    private Text action;

    [SerializeField]
    private Image gameIcon;

    /// <summary>
    /// Found three transforms up and kept after the first lookup that succeeds.
    /// </summary>
    private CompetitionDlg dlg;

    private int id;
    /// <summary>
    /// Value passed to ConvertJavaLongtimeToDatetime: the current step's end time, or the race
    /// creation time when no step matched.
    /// </summary>
    private long endTime;
    /// <summary>
    /// True only when the race's current step id was found in its step list.
    /// </summary>
    private bool bProcessing;
    private enumActionType actionType;

    /// <summary>
    /// 刷新
    /// </summary>
    /// <param name="idx"></param>
    void ScrollCellIndex(int idx)
    {
        List<CompetitionInfo> competitionList = NetManager.Instance().userData.competitionInfoList;
        // An out-of-range index leaves the row's previous content and id untouched.
        if (idx >= competitionList.Count)
        {
            return;
        }
        id = idx;
        CompetitionInfo c = competitionList[id];

        CompetitionInfo.RaceInfo raceInfo = c.raceInfo;

        title.text = raceInfo.title;
        string strStepTitle = string.Format("赛事准备中");
        // Defaults used when no step matches currentstepid: a preparing title, the creation time
        // and step type 0.
        endTime = raceInfo.createtime;
        int stepType = 0;
        bProcessing = GetProcessStatus(c, raceInfo.currentstepid, ref strStepTitle, ref endTime, ref stepType);

        //计算剩余时间
        process.text = string.Format("比赛进度：{0}", strStepTitle);
        RefreshTime();


        //我的个人信息
        string myStatusText = "未参赛";
        string myGroupText = "未分组";
        bool bGoNext = false;
        bool bMineExist = GetMyStatus(c, ref myStatusText, ref myGroupText, ref bGoNext);

        myStatus.text = string.Format("我的状态：{0}", myStatusText);
        myRow.text = string.Format("我的分组：{0}", myGroupText);

        // Step type 0 is sign-up, enabled only when the step was found. Type 1 is the running
        // stage: compete if the player is entered and isrise is 0, otherwise watch. Type 2 is
        // finished, with the button enabled only if the player's id is in rewardPlayerList. Any
        // other type leaves the button as it was.
        switch (stepType)
        {
            case 0:
                actionType = enumActionType.eSignUp;
                action.text = string.Format("报名参赛");
                btnAction.interactable = bProcessing;
                break;
            case 1:
                if (bMineExist && bGoNext)
                {
                    actionType = enumActionType.eCompete;
                    action.text = string.Format("开始比赛");
                }
                else
                {
                    actionType = enumActionType.eWatch;
                    action.text = string.Format("赛场观战");
                }
                btnAction.interactable = true;
                break;
            case 2:
                if (bMineExist)
                {
                    actionType = enumActionType.eGetReward;
                    action.text = string.Format("领取奖励");
                }
                else
                {
                    actionType = enumActionType.eOver;
                    action.text = string.Format("比赛已结束");
                }
                bool bWin = false;
                //获取前五名
                for (int i = 0; i < c.rewardPlayerList.Count; i++)
                {
                    if (c.rewardPlayerList[i].userid == NetManager.Instance().userData.userid)
                    {
                        
                        bWin = true;
                        break;
                    }
                }
                btnAction.interactable = bWin;
                break;
        }
        //比赛结束后，按钮失效，查看赛程按钮失效
        btnSchedule.SetActive(stepType == 1);

        if(dlg == null)
        {
            dlg = transform.parent.parent.parent.GetComponent<CompetitionDlg>();
        }

        if(dlg != null)
        {
            // Only game ids 1 through 17 look up an icon; other ids keep the current sprite.
            if(raceInfo.gameid>0 && raceInfo.gameid < 18)
            {
                gameIcon.sprite = GameIconsCache.Instance().GetGameIcon(raceInfo.gameid);
            }
            // Backgrounds cycle by list position: with 3 sprites, row 4 uses sprite 1.
            int bgIdx = id % dlg.sprItemBg.Length;
            imageBg.sprite = dlg.sprItemBg[bgIdx];
        }
        

    }

    /// <summary>
    /// 刷新剩余时间，10秒刷新一次
    /// </summary>
    public void RefreshTime()
    {
        DateTime beginTime = CommonFunc.ConvertJavaLongtimeToDatetime(endTime);
        DateTime now = DateTime.Now;

        // A future end time shows days, hours and minutes left, for example 1 day 2 hours 30
        // minutes. Once that time has passed, the text depends on whether the current step was
        // found.
        if (beginTime>now)
        {
            TimeSpan d = beginTime - now;
            stopTime.text = string.Format("本轮剩余时间：{0}天{1}小时{2}分", d.Days, d.Hours, d.Minutes);
        }
        else
        {
            if (bProcessing)
            {
                stopTime.text = string.Format("本轮时间已截止");
            }
            else
            {
                stopTime.text = string.Format("本轮时间还未开始");
            }
        }
    }

    /// <summary>
    /// 获取当前比赛状态
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    bool GetProcessStatus(CompetitionInfo c, int curStepID, ref string strTitle, ref long endTime, ref int stepType)
    {
        // Linear search for the step whose stepid equals curStepID. On a match the title, end time
        // and type are copied out through the ref parameters and true is returned; otherwise all
        // three stay unchanged.
        for (int i = 0; i < c.raceStepList.Count; i++)
        {
            if (c.raceStepList[i].stepid == curStepID)
            {
                strTitle = c.raceStepList[i].title;
                endTime = c.raceStepList[i].endtime;
                stepType = c.raceStepList[i].steptype;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取我的参赛状态
    /// </summary>
    /// <param name="c"></param>
    /// <param name="myStatus"></param>
    /// <param name="bGoNext"></param>
    /// <returns></returns>
    bool GetMyStatus(CompetitionInfo c, ref string myStatus, ref string myGroup, ref bool bGoNext)
    {
        int userID = NetManager.Instance().userData.userid;
        // Only the single racePlayer entry is compared with the logged-in user; a mismatch also
        // forces bGoNext to false.
        if (c.racePlayer.userid == userID)
        {
            //晋级
            bGoNext = c.racePlayer.isrise == 0;
            myStatus = c.racePlayer.status;
            // A null group name keeps the caller's default text.
            if (c.racePlayer.groupname != null)
            {
                myGroup = c.racePlayer.groupname;
            }
            return true;
        }
        bGoNext = false;
        return false;
    }

    /// <summary>
    /// “分组表”按钮点击
    /// </summary>
    public void OnClick_Schedule()
    {
        // The panel opens before the index check, and the group data request follows only for a
        // valid index.
        transform.parent.parent.parent.Find("Schedule").gameObject.SetActive(true);
        List<CompetitionInfo> competitionList = NetManager.Instance().userData.competitionInfoList;
        if (id >= competitionList.Count)
        {
            return;
        }
        CompetitionInfo c = competitionList[id];
        WebSendMessage.Instance().SendGetRaceGroupService(c.raceInfo.raceid);
    }

    /// <summary>
    /// "细节"按钮点击
    /// </summary>
    public void OnClick_Detail()
    {
        Transform detailParent = transform.parent.parent.parent.Find("Detail Scroll View");
        detailParent.gameObject.SetActive(true);
        List<CompetitionInfo> competitionList = NetManager.Instance().userData.competitionInfoList;
        if (id >= competitionList.Count)
        {
            return;
        }
        CompetitionInfo c = competitionList[id];
        // Hands the bound race to the detail panel, which fills itself from it.
        detailParent.GetComponent<CompetitionSubDetailDlg>().Refresh(c);
    }

    /// <summary>
    /// “操作”按钮点击
    /// </summary>
    public void OnClick_Action()
    {
        // Indexes the list directly with the bound id; the branch taken is the actionType chosen
        // during binding.
        CompetitionInfo curInfo = NetManager.Instance().userData.competitionInfoList[id];
        switch (actionType)
        {
            case enumActionType.eSignUp:
                transform.parent.parent.parent.GetComponent<CompetitionDlg>().ShowAskSignUpDlg(curInfo);
                break;
            case enumActionType.eCompete:
                // Records the race's game before asking the server to start the match.
                NetManager.Instance().userData.competitionGameID = curInfo.raceInfo.gameid;
                WebSendMessage.Instance().SendStartRaceService(curInfo.raceInfo.raceid);
                break;
            case enumActionType.eWatch:
                // Watching switches to the Hall scene in competition mode with the race's game
                // selected.
                NetManager.Instance().userData.gameid = curInfo.raceInfo.gameid;
                NetManager.Instance().userData.competitionMode = true;
                SceneManager.LoadScene("Hall");
                break;
            case enumActionType.eGetReward:
                bool bFind = false;
                // Claims with the raceid and rewardid from this player's reward entry; if there is
                // no entry, a no-placing message is shown instead.
                for (int i = 0; i < curInfo.rewardPlayerList.Count; i++)
                {
                    if (curInfo.rewardPlayerList[i].userid == NetManager.Instance().userData.userid)
                    {
                        WebSendMessage.Instance().SendGetRaceRewardService(curInfo.rewardPlayerList[i].raceid, curInfo.rewardPlayerList[i].rewardid);
                        bFind = true;
                        break;
                    }
                }
                if (!bFind)
                {
                    CommonFunc.ShowMessage("您未获得名次，无法获得奖励", 0, null);
                }
                break;
            case enumActionType.eOver:
                CommonFunc.ShowMessage("比赛已结束，敬请期待下届比赛", 0, null);
                break;
            default:
                break;
        }
    }

    private enum enumActionType
    {
        eSignUp,
        eCompete,
        eWatch,
        eGetReward,
        eOver
    }
}
