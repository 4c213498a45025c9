/*
 * Lazily created singleton that finds the MainPanel, PopWindow and ReUseUI roots under the current
 * Canvas and caches them. The confirm dialog helper loads its prefab and places it under the
 * PopWindow root.
 */
using System;
using UnityEngine;

// 场景 Canvas 下的几个界面根节点
public class UIRootManager
{
    private static UIRootManager instance;
    public static UIRootManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UIRootManager();
            }
            return instance;
        }
    }

    private Transform mainPanel;
    private Transform popWindow;
    private Transform reUseUI;

    public Transform transMainPanel
    {
        get { return FindRoot(ref mainPanel, "MainPanel"); }
    }

    public Transform transPopWindow
    {
        get { return FindRoot(ref popWindow, "PopWindow"); }
    }

    public Transform transReUseUI
    {
        get { return FindRoot(ref reUseUI, "ReUseUI"); }
    }

    // 第一次用到时（或换场景后）到 Canvas 下查找
    private Transform FindRoot(ref Transform cached, string name)
    {
        // Unity's null check is also true for destroyed objects, so roots cached in an unloaded
        // scene are looked up again; a missing Canvas or child yields null and is retried on the
        // next call.
        if (cached == null)
        {
            GameObject canvas = GameObject.Find("Canvas");
            cached = canvas != null ? canvas.transform.Find(name) : null;
        }
        return cached;
    }

    // 确认对话框放在弹窗层（返回键先关闭弹窗）
    public const string ConfirmDlgPrefab = "Prefabs/Common/ConfirmDlg";

    public void CreatConfirmDlg(string message, Action confirmCallback)
    {
        // The prefab is loaded from Resources on every call.
        ConfirmDlg.CreatSplitConfirmDlg(Resources.Load<GameObject>(ConfirmDlgPrefab), message, transPopWindow, confirmCallback);
    }
}
