/*
 * Adds the in-game helpers to CommonFunc: rewarded ads that hide their button once watched, a chat
 * dialog reused under the scene Canvas, a return to the Hall scene, and record replay. StartReplay
 * swaps in the recorded room members and spawns a ReplayRunner that survives scene loads. It then
 * loads the CatanIsland game through the Switch scene and starts feeding messages. ReplayRunner
 * waits until a CatanIsland GameControl exists, hands it one line at a time, and chains on while
 * the game reports it is idle. ReturnSceneFromReplay undoes the member swap and reloads the scene
 * the replay started from.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// 公共函数：游戏内（广告、聊天、结束与回放）
public static partial class CommonFunc
{
    // 广告：赢了看广告领钻石，输了看广告保段位
    const string AD_DIAMOND = "rewardedDiamond";
    const string AD_PROTECT = "rewardedProtect";

    public static bool CouldPlayAdInGame(bool isDiamond)
    {
        // Readiness is checked per placement: the diamond placement when isDiamond is true, the
        // protect placement otherwise.
        return Advertisement.IsReady(isDiamond ? AD_DIAMOND : AD_PROTECT);
    }

    //看完广告后按钮不再显示（每局只能领一次）
    public static void PlayAdsInGame(bool isDiamond, GameObject button)
    {
        ShowOptions options = new ShowOptions();
        // The button is hidden only when the ad ran to the end; a skipped or failed ad leaves it
        // visible, and this method grants nothing by itself.
        options.resultCallback = result =>
        {
            if (result == ShowResult.Finished)
            {
                button.SetActive(false);
            }
        };
        Advertisement.Show(isDiamond ? AD_DIAMOND : AD_PROTECT, options);
    }

    // 聊天：聊天框（Prefabs/Chat/ChatDlg）放在游戏场景的 Canvas 下
    public static string GetChatParentPathInScene()
    {
        return "Canvas";
    }

    public static void ShowChatDlg(string parentPath)
    {
        Transform parent = GameObject.Find(parentPath).transform;
        // Transform.Find also finds an inactive child, so a dialog hidden by its close button is
        // reused instead of a second one being created.
        Transform chat = parent.Find("ChatDlg");
        if (chat == null)
        {
            GameObject dlg = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Chat/ChatDlg"));
            // Renaming drops the (Clone) suffix that Instantiate adds, so the Find above matches
            // this dialog on the next call.
            dlg.name = "ChatDlg";
            dlg.transform.SetParent(parent, false);
            // Close only hides the dialog, keeping it for the next call.
            dlg.transform.Find("Btn_Close").GetComponent<Button>().onClick.AddListener(() => dlg.SetActive(false));
            chat = dlg.transform;
        }
        chat.gameObject.SetActive(true);
        // Moving it to the end of its siblings makes it draw over the rest of the Canvas.
        chat.SetAsLastSibling();
    }

    // 游戏结束（或中途离开）回到大厅；还在房间里的话大厅会回到房间
    public static void FinishGame()
    {
        SceneManager.LoadScene("Hall");
    }

    // 回放：一份记录是房间成员（第一行，JSON 数组）和房间服务器发来的游戏消息（之后每行一条）
    static ReplayRunner replayRunner;
    /// <summary>
    /// Scene name and member list saved by StartReplay and restored by ReturnSceneFromReplay;
    /// replayRunner also serves as the replay-mode flag.
    /// </summary>
    static string replayReturnScene;
    static List<RoomMemberData> replaySavedMembers;

    public static void StartReplay(string record)
    {
        // Lines are trimmed and blank ones dropped, so a record of a member array, an empty line
        // and two messages yields three lines; the record must hold at least the member line,
        // since lines[0] is read below.
        List<string> lines = new List<string>();
        foreach (string line in record.Split('\n'))
        {
            if (line.Trim().Length > 0)
            {
                lines.Add(line.Trim());
            }
        }
        // Saved before the LoadScene below changes the active scene.
        replayReturnScene = SceneManager.GetActiveScene().name;
        UserData userData = NetManager.Instance().userData;
        // The live list is set aside and the field replaced, so the game sees the recorded players
        // and their count.
        replaySavedMembers = userData.roomMemberDataList;
        userData.roomMemberDataList = JsonMapper.ToObject<List<RoomMemberData>>(lines[0]);

        GameObject go = new GameObject("ReplayRunner");
        // The runner must survive the Switch and CatanIsland loads, because its coroutines carry
        // the replay across them.
        Object.DontDestroyOnLoad(go);
        replayRunner = go.AddComponent<ReplayRunner>();
        // Everything after the member line; a record with no messages gives an empty list.
        replayRunner.messages = lines.GetRange(1, lines.Count - 1);

        CatanIsland.GameSettingControl.Instance().mode = GameMode.History;
        CatanIsland.GameSettingControl.Instance().playerNum = userData.roomMemberDataList.Count;
        SwitchScene.nextSceneName = "CatanIsland";
        SceneManager.LoadScene("Switch");
        // Called before the game scene exists; PlayNextMsg waits until a GameControl appears, so
        // the first message arrives only after the scene has loaded.
        RunReplayMsg(0);
    }

    public static bool IsInReplayMode()
    {
        // Non-null from StartReplay until ReturnSceneFromReplay clears it.
        return replayRunner != null;
    }

    //回到开始回放的地方
    public static void ReturnSceneFromReplay()
    {
        Object.Destroy(replayRunner.gameObject);
        replayRunner = null;
        // Members are restored before the scene load so the returning scene sees the original
        // list.
        NetManager.Instance().userData.roomMemberDataList = replaySavedMembers;
        SceneManager.LoadScene(replayReturnScene);
    }

    //duration 秒后把记录的下一条消息交给游戏
    public static void RunReplayMsg(float duration)
    {
        // The coroutine runs on the persistent runner, so it keeps going across scene loads;
        // StartReplay must have been called first so replayRunner is set.
        replayRunner.StartCoroutine(replayRunner.PlayNextMsg(duration));
    }
}

// 回放的记录和计时（不随场景销毁）
public class ReplayRunner : MonoBehaviour
{
    /// <summary>
    /// Recorded message lines in order; index points at the next one to deliver.
    /// </summary>
    public List<string> messages;
    int index;

    public IEnumerator PlayNextMsg(float duration)
    {
        yield return new WaitForSeconds(duration);
        CatanIsland.GameControl control = null;
        // Polls every frame, so after a scene load the message waits for the new GameControl
        // instead of being lost.
        yield return new WaitUntil(() => (control = FindObjectOfType<CatanIsland.GameControl>()) != null);
        if (index < messages.Count)
        {
            try
            {
                // index advances before the call, so a line that throws is still consumed and
                // never retried.
                control.ReceiveMessage(messages[index++]);
            }
            catch (System.Exception)
            {
                //不是JSON的行
            }
            //游戏丢掉的行不会再要下一条：接着放
            if (control.IsMessageIdle())
            {
                // Otherwise the chain stops here until RunReplayMsg is called again; once index
                // reaches messages.Count, further calls deliver nothing.
                StartCoroutine(PlayNextMsg(0));
            }
        }
    }
}
