/*
 * Holds the logged-in user's state that network replies fill and UI pages read: profile, current
 * game, room list and seated members, competition data, achievements and currency. The constructor
 * runs ResetData, so a fresh instance already has non-null lists and default values. The small
 * Serializable classes below are the shapes that replies are mapped into by field name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

// 当前登录用户的数据（登录、大厅、房间、比赛）
[Serializable]
public class UserData
{
    public int userid;
    public string nickname;
    public string iconurl;
    public bool isvip;
    public List<string> wearedUrlList;

    public bool musicSwitcher = true;
    public bool rtmpSpeaking;

    public int gameid;
    public List<string> gameRuleUrlList;
    public List<GameData.GameTip> gameTipList;

    public bool bIsPlaying;
    public RoomData curRoomData;
    public List<RoomItemData> roomItemDataList;
    public List<RoomMemberData> roomMemberDataList;
    public RoomCardData roomCardData;

    public bool competitionMode;
    public int competitionGameID;
    public List<CompetitionInfo> competitionInfoList;
    public CompetitionScores competitionScores; // 赛程页显示的分组积分

    public List<AchievementItemData> achievementItemDataList;
    public int gold;
    public int roomcard; // 局卡数量
    public int adFreeGoldcount;
    public ArrayList recentOnlineUsersList; // of XPRecentOnlineUserBean

    public UserData()
    {
        ResetData();
    }

    // 退出账号时清空（音乐开关是本机设置，保留）
    public void ResetData()
    {
        // ResetData assigns new list and object instances rather than clearing them, so anything
        // still holding an old list keeps the old contents.
        userid = -1;
        nickname = "";
        iconurl = "";
        isvip = false;
        wearedUrlList = new List<string>();
        rtmpSpeaking = false;
        gameid = 14; // GameType.CatanIsland
        gameRuleUrlList = new List<string>();
        for (int i = 0; i < 17; i++)
        {
            gameRuleUrlList.Add(""); // one rule url per game id 1..17, fetched on demand
        }
        gameTipList = new List<GameData.GameTip>();
        bIsPlaying = false;
        curRoomData = new RoomData();
        roomItemDataList = new List<RoomItemData>();
        roomMemberDataList = new List<RoomMemberData>();
        roomCardData = new RoomCardData();
        competitionMode = false;
        competitionGameID = 0;
        competitionInfoList = new List<CompetitionInfo>();
        competitionScores = new CompetitionScores();
        achievementItemDataList = new List<AchievementItemData>();
        gold = 0;
        roomcard = 0;
        adFreeGoldcount = 0;
        recentOnlineUsersList = new ArrayList();
    }

    /// <summary>
    /// Unlike ResetData, this clears the competition lists in place, so existing references to them
    /// see the empty lists; gameid is left unchanged.
    /// </summary>
    public void ResetCompetitionData()
    {
        competitionMode = false;
        competitionGameID = 0;
        competitionInfoList.Clear();
        competitionScores.raceScoreList.Clear();
    }

    // 成就按系列查找
    public AchievementItemData GetAchievementItemDataByid(int id)
    {
        // Matches on series, not achievementid: if several items share a series, the first in list
        // order is returned, and null if none match.
        return achievementItemDataList.Find(a => a.series == id);
    }

    public RoomItemData GetRoomItemDataByID(int roomid)
    {
        // Null when no listed room has that id.
        return roomItemDataList.Find(r => r.roomid == roomid);
    }

    public GameData.GameTip GetGameTipsByGameID(int gameid)
    {
        return gameTipList.Find(t => t.gameid == gameid);
    }

    public void ClearOffLineRoomMember()
    {
        // Removes every member flagged offline, whatever their seat.
        roomMemberDataList.RemoveAll(m => m.offLine);
    }

    // 同一用户只保留一条，新的替换旧的
    public void UpdateRecentOnlineUsersData(XPRecentOnlineUserBean bean)
    {
        // Linear scan by the wrapped bean's userid: a match is replaced in place and keeps its
        // position, otherwise the bean is appended. E.g. [user 5, user 9] with a new bean for 9
        // becomes [5, new 9], and one for 7 gives [5, 9, 7]. Every element must be an
        // XPRecentOnlineUserBean or the cast throws.
        for (int i = 0; i < recentOnlineUsersList.Count; i++)
        {
            if (((XPRecentOnlineUserBean)recentOnlineUsersList[i]).bean.userid == bean.bean.userid)
            {
                recentOnlineUsersList[i] = bean;
                return;
            }
        }
        recentOnlineUsersList.Add(bean);
    }
}

// 用户的基本游戏数据（RecentOnlineUserBean 的基类）
[Serializable]
public class UserGameData
{
    public int userid;
}

[Serializable]
public class RoomData
{
    public int roomid;
    /// <summary>
    /// Non-null defaults keep title and password usable before any reply fills them.
    /// </summary>
    public string title = "";
    public string password = "";
}

// 房间列表中的一项
[Serializable]
public class RoomItemData
{
    public int roomid;
    public string title = "";
    public string password = "";
}

[Serializable]
public class RoomMemberData
{
    public int userid;
    public string nickName = "";
    public string iconUrl = "";
    /// <summary>
    /// seatNum is the index RoomDlg matches against its seat children.
    /// </summary>
    public int seatNum;
    public bool offLine;
    public bool isvip;
    public List<string> skinUrlList = new List<string>();
    public bool speakStatus;
    public int voiceMemberID;
}

// 局卡商品
[Serializable]
public class RoomCardData
{
    public int id;
    public int goldnum;
}

[Serializable]
public class AchievementItemData
{
    public int achievementid;
    /// <summary>
    /// series is the key GetAchievementItemDataByid searches, while the reward claim in
    /// WebSendMessage looks items up by achievementid.
    /// </summary>
    public int series;
    public string name = "";
    public string description = "";
    public int gold;
    public int stone;
    public int meili;
    public string honor = "";
    public int asknum;
    public int nownum;
    public bool isfinished;
    public bool isaward;
}
