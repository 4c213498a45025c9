/*
 * Shared helpers used across scenes: a toast message box, hex-to-color and server-time
 * conversions, game-id checks and display names, an iPhone X screen test, removal of the saved
 * login file, a rewarded hall ad and opening the diamond exchange dialog. ShowMessage keeps one
 * toast object and one DOTween sequence in static fields. A new message completes the running
 * sequence first, so the old callback fires and the box hides before the new text appears. The
 * hall ad asks the server for its reward only after a fully watched ad.
 */
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

// 公共函数
public static partial class CommonFunc
{
    /// <summary>
    /// The shared toast; Unity's null check treats it as null once its scene has been unloaded,
    /// which triggers the recreation below.
    /// </summary>
    private static GameObject messageBox;
    /// <summary>
    /// Timer of the toast currently showing; null when none is showing.
    /// </summary>
    private static Sequence messageSequence;

    // 提示消息，showTime 为 0 时用默认时长；显示完后调用 callback
    public static void ShowMessage(string message, float showTime = 0f, Action callback = null)
    {
        // Zero or negative means the default of two seconds, so ShowMessage("hi") shows for 2 s.
        if (showTime <= 0f)
        {
            showTime = 2f;
        }
        // 消息框放在当前场景的 Canvas 最上层，换场景后重新创建
        if (messageBox == null)
        {
            messageBox = GameObject.Instantiate(Resources.Load("Prefabs/Stones/toast")) as GameObject;
            // The active scene must contain an object named Canvas at this point.
            messageBox.transform.SetParent(GameObject.Find("Canvas").transform, false);
        }
        if (messageSequence != null)
        {
            // 上一条消息立即结束（它的 callback 也在这时调用）
            messageSequence.Complete();
        }
        // Captured locally so the completion closure acts on this box even if messageBox is later
        // recreated.
        GameObject box = messageBox;
        box.transform.SetAsLastSibling();
        box.transform.Find("Text").GetComponent<Text>().text = message;
        // Activated after the Complete above, which has just hidden this same box.
        box.SetActive(true);

        messageSequence = DOTween.Sequence();
        messageSequence.AppendInterval(showTime);
        messageSequence.onComplete = () =>
        {
            // Cleared first, so a callback that calls ShowMessage again starts a fresh sequence
            // without completing this finished one.
            messageSequence = null;
            // Guards against the box having been destroyed with its scene before the timer ended.
            if (box != null)
            {
                box.SetActive(false);
            }
            if (callback != null)
            {
                callback();
            }
        };
    }

    // "rrggbb" 或 "rrggbbaa"
    public static Color HexToColor(string hex)
    {
        // Each pair of hex digits is parsed in base 16 and scaled to 0..1: "ff8000" gives r 1, g
        // 128/255 ≈ 0.502, b 0, and without a fourth pair alpha is 1; fewer than six characters
        // make Substring throw.
        float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
        float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
        float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
        float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
        return new Color(r, g, b, a);
    }

    // 服务器的时间是 Java 的毫秒数（1970-01-01 UTC 起），转为本地时间
    public static DateTime ConvertJavaLongtimeToDatetime(long javaTime)
    {
        // Milliseconds are added to the Unix epoch in UTC and the result is converted to the
        // device zone: 86400000 gives 1970-01-02 00:00 UTC, shown in local time.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(javaTime).ToLocalTime();
    }

    // 当前版本是否认识这个游戏（新上线的游戏需要更新版本）
    public static bool CompareGameType(int gameId)
    {
        // True only for an int declared in GameType; any other id gives false.
        return Enum.IsDefined(typeof(GameType), gameId);
    }

    public static string GetGameChineseName(int gameid)
    {
        switch ((GameType)gameid)
        {
            case GameType.Gobang: return "五子棋";
            case GameType.Czech: return "捷克棋";
            case GameType.Landlord: return "斗地主";
            case GameType.TienLen: return "越南扑克";
            case GameType.MahJong: return "麻将";
            case GameType.Uno: return "UNO";
            case GameType.Memory: return "记忆翻牌";
            case GameType.GeneRals: return "军棋";
            case GameType.GeneRalsSM2: return "军棋翻翻棋";
            case GameType.Othello: return "黑白棋";
            case GameType.Chess: return "国际象棋";
            case GameType.SanGong: return "三公";
            case GameType.MintMonopoly: return "大富翁";
            case GameType.CatanIsland: return "卡坦岛";
            case GameType.PopStarBattle: return "消灭星星";
            case GameType.LongWang: return "龙王";
            case GameType.Yahtzee: return "快艇骰子";
            // Ids outside the listed cases, including undeclared ones, get an empty name.
            default: return "";
        }
    }

    // iPhone X 系列：长边与短边之比约 2.16（其他 iPhone 不超过 1.78）
    public static bool IsiPhoneX()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return false;
        }
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        // Using max over min makes the test independent of orientation: 2436×1125 gives about 2.17
        // and passes, while 1334×750 gives 1.78 and fails.
        return longSide / shortSide > 2.1f;
    }

    // 登录时保存在本机的账号（下次启动自动登录），退出账号时删除
    private static string AccountInfoPath
    {
        // Sits in the app's persistent data folder.
        get { return Path.Combine(Application.persistentDataPath, "account.json"); }
    }

    public static void DeleteAccountInfo()
    {
        // Deleting only when the file exists makes a repeat call a no-op.
        if (File.Exists(AccountInfoPath))
        {
            File.Delete(AccountInfoPath);
        }
    }

    // 大厅里看广告领金币：广告看完才向服务器领取
    const string AD_HALL = "rewardedHall";

    public static void PlayAdsInHall()
    {
        if (!Advertisement.IsReady(AD_HALL))
        {
            // When no ad is ready, the player is told and nothing is shown.
            ShowMessage("暂时没有可以观看的广告，请稍后再试");
            return;
        }
        ShowOptions options = new ShowOptions();
        options.resultCallback = result =>
        {
            if (result == ShowResult.Finished)
            {
                // Only a fully watched ad sends the server request; skipped or failed ads send
                // nothing.
                WebSendMessage.Instance().SendAdGold();
            }
        };
        Advertisement.Show(AD_HALL, options);
    }

    // 钻石兑换金币的对话框（大厅 Canvas 下）
    public static void ShowExchangeDiamondDlg()
    {
        // Transform.Find reaches the dialog even while it is inactive, which GameObject.Find would
        // not.
        GameObject.Find("Canvas").transform.Find("ExchangeDiamond").gameObject.SetActive(true);
    }
}
