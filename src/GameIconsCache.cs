/*
 * Loads each game's icon sprite from Resources once, then returns the cached sprite on later
 * calls.
 */
using System.Collections.Generic;
using UnityEngine;

// 游戏图标缓存
public class GameIconsCache
{
    private static GameIconsCache instance;
    public static GameIconsCache Instance()
    {
        if (instance == null)
        {
            instance = new GameIconsCache();
        }
        return instance;
    }

    private Dictionary<int, Sprite> icons = new Dictionary<int, Sprite>();

    public Sprite GetGameIcon(int gameid)
    {
        Sprite icon;
        // Id 5 loads GameIcons/5; a missing sprite caches null, so later calls return null without
        // loading again.
        if (!icons.TryGetValue(gameid, out icon))
        {
            icon = Resources.Load<Sprite>("GameIcons/" + gameid);
            icons[gameid] = icon;
        }
        return icon;
    }
}
