/*
 * Holds the friend list in one instance, created on first request and shared afterwards.
 */
using System;
using System.Collections.Generic;

// 好友列表
public class FriendData
{
    private static FriendData instance;
    public static FriendData Instance()
    {
        if (instance == null)
        {
            instance = new FriendData();
        }
        return instance;
    }

    public List<FriendBean> FriendDefaultList = new List<FriendBean>();

    /// <summary>
    /// Serializable friend entry; its string fields start empty rather than null.
    /// </summary>
    [Serializable]
    public class FriendBean
    {
        public int friendid;
        public int gameuserid;
        public string nickname = "";
        public string iconurl = "";
        public bool isSelected;
    }
}
