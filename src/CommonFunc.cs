using System;
using UnityEngine;

// 公共函数
public static partial class CommonFunc
{
    // 提示消息，showTime 为 0 时用默认时长
    public static void ShowMessage(string message, float showTime = 0f, Action callback = null)
    {
        throw new NotImplementedException();
    }

    public static Color HexToColor(string hex)
    {
        throw new NotImplementedException();
    }

    public static DateTime ConvertJavaLongtimeToDatetime(long javaTime)
    {
        throw new NotImplementedException();
    }

    public static bool CompareGameType(int gameId)
    {
        throw new NotImplementedException();
    }

    public static string GetGameChineseName(int gameid)
    {
        throw new NotImplementedException();
    }

    public static bool IsiPhoneX()
    {
        throw new NotImplementedException();
    }

    public static void DeleteAccountInfo()
    {
        throw new NotImplementedException();
    }

    public static void PlayAdsInHall()
    {
        throw new NotImplementedException();
    }

    public static void ShowExchangeDiamondDlg()
    {
        throw new NotImplementedException();
    }
}
