/*
 * Writes one line per score in the player's group into its Text child.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// 赛程页（分组表）：我所在分组的积分，由 SendGetRaceGroupService 的回复填入
public class CompetitionScheduleDlg : MonoBehaviour
{
    public void Refresh()
    {
        StringBuilder sb = new StringBuilder();
        foreach (CompetitionScores.RaceScore score in NetManager.Instance().userData.competitionScores.raceScoreList)
        {
            // Nickname A with 3 wins, 1 loss, 7 games and 4 needed gives "A  3胜1负  共7场，4胜晋级".
            sb.AppendFormat("{0}  {1}胜{2}负  共{3}场，{4}胜晋级\n", score.nickName, score.wincount, score.losscount,
                score.maxracecount, score.needwincount);
        }
        // Trimming drops the last newline; an empty score list leaves the text empty.
        transform.Find("Text").GetComponent<Text>().text = sb.ToString().TrimEnd('\n');
    }
}
