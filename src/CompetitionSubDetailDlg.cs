/*
 * Fills the competition detail view from a CompetitionInfo: its title, one fee line, and one line
 * per race step with that step's end time in local time.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// 比赛详情：比赛名、报名费、各轮赛程及截止时间
public class CompetitionSubDetailDlg : MonoBehaviour
{
    public void Refresh(CompetitionInfo info)
    {
        CompetitionInfo.RaceInfo race = info.raceInfo;
        transform.Find("Title").GetComponent<Text>().text = race.title;

        StringBuilder sb = new StringBuilder();
        // Diamonds take precedence: stone 10 with gold 500 shows the diamond fee, and both zero
        // shows free.
        if (race.signcoststone > 0)
        {
            sb.AppendFormat("报名费：{0}钻石\n", race.signcoststone);
        }
        else if (race.signcostgold > 0)
        {
            sb.AppendFormat("报名费：{0}金币\n", race.signcostgold);
        }
        else
        {
            sb.Append("报名费：免费\n");
        }
        foreach (CompetitionInfo.RaceStep step in info.raceStepList)
        {
            // The step whose id equals raceInfo.currentstepid gets the current marker; end times
            // pass through the Java-time conversion to local time.
            sb.AppendFormat("{0}  截止 {1:yyyy-MM-dd HH:mm}{2}\n", step.title,
                CommonFunc.ConvertJavaLongtimeToDatetime(step.endtime),
                step.stepid == race.currentstepid ? "（当前）" : "");
        }
        transform.Find("Text").GetComponent<Text>().text = sb.ToString().TrimEnd('\n');
    }
}
