/*
 * Fills the end-of-game result panel from a list of per-player results and handles its buttons.
 * The four serialized arrays are parallel seat slots indexed by result position, so each must be
 * at least as long as the result list. Only the local user's row fills the exp, gold and standing
 * texts and can reveal an ad-reward button. bBtnClickable, set by ShowDlg, gates the share,
 * protect and diamond buttons, while Continue always works.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverDlg : MonoBehaviour
{
    [SerializeField]
    Text[] nickname;

    [SerializeField]
    Image[] flagme;

    [SerializeField]
    Text[] score;

    [SerializeField]
    Image[] skin;

    [SerializeField]
    Text textRound;

    [SerializeField]
    Text textExp;

    [SerializeField]
    Text textGold;

    [SerializeField]
    Text textStanding;

    [SerializeField]
    GameObject btnProtect;

    [SerializeField]
    GameObject btnDiamond;

    bool bBtnClickable = true;

    public void ShowDlg(bool btnClickable, int roundNum, List<PlayerGameResult> gameResult)
    {
        // With a null or empty result list, the panel is left untouched, including bBtnClickable.
        if (null == gameResult || gameResult.Count <= 0)
        {
            return;
        }

        this.bBtnClickable = btnClickable;

        this.textRound.text = string.Format("本局游戏共经历 {0} 轮", roundNum);

        // Hides every slot from Count-1 upward; the next loop re-shows slot Count-1, so in effect
        // slots Count and later end up hidden. Example: 3 results and 5 slots hide 2..4, then 0..2
        // are shown.
        for (int i = gameResult.Count - 1; i < nickname.Length; i++)
        {
            this.nickname[i].gameObject.SetActive(false);
            this.score[i].transform.parent.gameObject.SetActive(false);
            this.skin[i].gameObject.SetActive(false);
            this.flagme[i].gameObject.SetActive(false);
        }

        for (var i = 0; i < gameResult.Count; i++)
        {
            nickname[i].gameObject.SetActive(true);
            score[i].transform.parent.gameObject.SetActive(true);
            skin[i].gameObject.SetActive(true);

            skin[i].GetComponent<AsyncImageDownload>().SetAsyncImage(gameResult[i].avatarUrl, skin[i]);
            nickname[i].text = gameResult[i].nickname;
            score[i].text = gameResult[i].score + "分";
            if (gameResult[i].userid == NetManager.Instance().userData.userid)
            {
                // A zero or positive standing change offers the diamond ad, and a loss offers the
                // protect ad. Each is shown only if CommonFunc allows that kind of ad, and neither
                // button is hidden here.
                if (btnClickable)
                {
                    if (gameResult[i].addStanding >= 0)
                    {
                        this.btnDiamond.SetActive(CommonFunc.CouldPlayAdInGame(true));
                    }
                    else
                    {
                        this.btnProtect.SetActive(CommonFunc.CouldPlayAdInGame(false));
                    }
                }

                this.textExp.text = gameResult[i].addExp.ToString();
                this.textGold.text = gameResult[i].addGold.ToString();
                this.textStanding.text = gameResult[i].addStanding.ToString();
                this.flagme[i].gameObject.SetActive(true);
            }
            else
            {
                this.flagme[i].gameObject.SetActive(false);
            }
        }

        // With an even result count, one extra slot at index Count is made visible again without
        // setting its name, score or avatar, and its marker stays hidden. Example: 4 results and 6
        // slots leave slots 0..4 visible.
        if (gameResult.Count % 2 == 0 && gameResult.Count < nickname.Length)
        {
            nickname[gameResult.Count].gameObject.SetActive(true);
            score[gameResult.Count].transform.parent.gameObject.SetActive(true);
            skin[gameResult.Count].gameObject.SetActive(true);
        }
    }

    public void OnClick_GameContinue()
    {
        AudioManager.Instance().PlayBtnClick();
        // Continue ignores bBtnClickable. In replay mode it leaves through ReturnSceneFromReplay;
        // otherwise it finishes the game.
        if (CommonFunc.IsInReplayMode())
        {
            CommonFunc.ReturnSceneFromReplay();
        }
        else
        {
            CommonFunc.FinishGame();
        }
    }

    public void OnClick_GameShared()
    {
        if (!bBtnClickable)
        {
            return;
        }

        AudioManager.Instance().PlayBtnClick();
        CommonFunc.ShowMessage("暂时不支持分享");
    }

    public void OnClick_Protect()
    {
        if (!bBtnClickable)
        {
            return;
        }

        AudioManager.Instance().PlayBtnClick();
        // The flag matches the one ShowDlg passed to CouldPlayAdInGame: false for protect, true
        // for diamond. The button object is handed over with it.
        CommonFunc.PlayAdsInGame(false, this.btnProtect);
    }

    public void OnClick_Diamond()
    {
        if (!bBtnClickable)
        {
            return;
        }

        AudioManager.Instance().PlayBtnClick();
        CommonFunc.PlayAdsInGame(true, this.btnDiamond);
    }
}
