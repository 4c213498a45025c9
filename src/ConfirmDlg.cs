using System;
using UnityEngine;

// 确认对话框
public class ConfirmDlg : MonoBehaviour
{
    public static void CreatSplitConfirmDlg(GameObject prefab, string message, Transform parent, Action confirmCallback)
    {
        throw new NotImplementedException();
    }
}
