/*
 * Spawns the update notice from a prefab under the given parent, fills it with the server's update
 * text, and destroys the notice on close.
 */
using UnityEngine;
using UnityEngine.UI;

// 百科（版本更新提示）
public class EncyclopediaDlg : MonoBehaviour
{
    // 有新版本时显示服务器给的更新说明
    public static void CreateUpdateDlg(Transform parent, GameObject updatePrefab)
    {
        GameObject go = Instantiate(updatePrefab);
        go.transform.SetParent(parent, false);
        // The prefab needs a child named Text.
        go.transform.Find("Text").GetComponent<Text>().text = NetManager.Instance().systemConfigData.updateInfo;
    }

    public void OnClick_Close()
    {
        AudioManager.Instance().PlayBtnClick();
        Destroy(gameObject);
    }
}
