using System;
using UnityEngine;

// 公共函数：游戏内（广告、聊天、结束与回放）
public static partial class CommonFunc
{
    // 广告
    public static bool CouldPlayAdInGame(bool isDiamond)
    {
        throw new NotImplementedException();
    }

    public static void PlayAdsInGame(bool isDiamond, GameObject button)
    {
        throw new NotImplementedException();
    }

    // 聊天
    public static string GetChatParentPathInScene()
    {
        throw new NotImplementedException();
    }

    public static void ShowChatDlg(string parentPath)
    {
        throw new NotImplementedException();
    }

    // 游戏结束与回放
    public static void FinishGame()
    {
        throw new NotImplementedException();
    }

    public static bool IsInReplayMode()
    {
        throw new NotImplementedException();
    }

    public static void ReturnSceneFromReplay()
    {
        throw new NotImplementedException();
    }

    public static void RunReplayMsg(float duration)
    {
        throw new NotImplementedException();
    }
}
