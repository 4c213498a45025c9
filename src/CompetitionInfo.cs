/*
 * Serializable data for one competition, grouped as the race itself, its steps, the local player's
 * entry and the reward list. Every nested object and list starts non-null, so an unfilled instance
 * can be read without null checks. Times are Java millisecond values, read through
 * CommonFunc.ConvertJavaLongtimeToDatetime.
 */
using System;
using System.Collections.Generic;

// 一场比赛：赛事信息、赛程、我的参赛状态、获奖名单
[Serializable]
public class CompetitionInfo
{
    public RaceInfo raceInfo = new RaceInfo();
    public List<RaceStep> raceStepList = new List<RaceStep>();
    public RacePlayer racePlayer = new RacePlayer();
    public List<RewardPlayer> rewardPlayerList = new List<RewardPlayer>();

    [Serializable]
    public class RaceInfo
    {
        public int raceid;
        public int gameid;
        public string title = "";
        public long createtime; // Java ms time
        /// <summary>
        /// Matched against RaceStep.stepid to mark the current step in the detail view.
        /// </summary>
        public int currentstepid;
        public int signcostgold;
        /// <summary>
        /// When both costs are positive, the detail view shows the diamond cost.
        /// </summary>
        public int signcoststone;
    }

    [Serializable]
    public class RaceStep
    {
        public int stepid;
        public string title = "";
        public long endtime; // Java ms time
        public int steptype;
    }

    [Serializable]
    public class RacePlayer
    {
        public int userid;
        public string groupname;
        public string status = "";
        public int isrise; // 0: 晋级
    }

    [Serializable]
    public class RewardPlayer
    {
        public int raceid;
        public int rewardid;
        public int userid;
    }
}
