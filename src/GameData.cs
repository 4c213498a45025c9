/*
 * Serializable game configuration; each GameTip pairs a game id with its tip strings.
 */
using System;
using System.Collections.Generic;

// 游戏配置数据
[Serializable]
public class GameData
{
    // 某个游戏的提示信息
    [Serializable]
    public class GameTip
    {
        public int gameid;
        public List<string> tips = new List<string>();
    }
}
