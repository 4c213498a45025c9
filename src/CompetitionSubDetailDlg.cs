using System;
using UnityEngine;

// 比赛详情
public class CompetitionSubDetailDlg : MonoBehaviour
{
    public void Refresh(CompetitionInfo info)
    {
        throw new NotImplementedException();
    }
}
