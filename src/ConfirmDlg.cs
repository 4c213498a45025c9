/*
 * A two-button confirmation dialog built from a prefab. The static factory fills its text and
 * stores the callback. Either button destroys the dialog, but only Confirm runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 确认对话框（确定、取消两个按钮）
public class ConfirmDlg : MonoBehaviour
{
    private Action confirmCallback;

    public static void CreatSplitConfirmDlg(GameObject prefab, string message, Transform parent, Action confirmCallback)
    {
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(parent, false);
        go.transform.Find("Text").GetComponent<Text>().text = message;
        // The prefab must carry a ConfirmDlg component and a Text child; the callback may be null.
        go.GetComponent<ConfirmDlg>().confirmCallback = confirmCallback;
    }

    public void OnClick_Confirm()
    {
        AudioManager.Instance().PlayBtnClick();
        // Destroy takes effect at the end of the frame, so the callback below still runs.
        Destroy(gameObject);
        if (confirmCallback != null)
        {
            confirmCallback();
        }
    }

    public void OnClick_Cancel()
    {
        AudioManager.Instance().PlayBtnClick();
        Destroy(gameObject);
    }
}
