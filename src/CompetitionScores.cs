/*
 * Keeps a list of per-user sports meet score records, which starts empty and is filled by callers.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
// 运动会积分
public class CompetitionScores {
    public List<RaceScore> raceScoreList;
    public CompetitionScores() {
        raceScoreList = new List<RaceScore>();
    }
    /// <summary>
    /// Runs only when the garbage collector finalizes the instance, so the clear happens at no
    /// fixed time.
    /// </summary>
    ~CompetitionScores() {
        raceScoreList.Clear();
    }
    /// <summary>
    /// Plain record for one user, with no checks between its counts.
    /// </summary>
    public class RaceScore {
        public int userid;                      // 用户ID
        public string nickName;                 // 用户昵称
        public int maxracecount;                // 比赛场次
        public int needwincount;                // 胜利场次
        public int wincount;                    // 胜利次数
        public int losscount;                   // 失败次数
    }
}
