/*
 * Holds one room member's player data; its strings and skin list start empty rather than null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AlvaraBasePlayerBean
{
    public int playerId;
    public string nickname = "";
    public string iconUrl = "";
    public int seatNum;
    public bool offLine;
    public bool isVip;
    public bool isrobot;
    public List<string> skinUrlList = new List<string>();
}
