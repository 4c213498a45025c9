/*
 * Serializable per-player end-of-game record; string fields default to empty rather than null.
 */
using System;

// 一局结束时一个玩家的结果
[Serializable]
public class PlayerGameResult
{
    public int userid;
    public string nickname = "";
    public string avatarUrl = "";
    public int score;
    public int addExp;
    public int addGold;
    public int addStanding;
}
