using System;
using UnityEngine;

// 网页（规则介绍等）
public class WebViewDlg_New : MonoBehaviour
{
    public string Url;
    public Transform transCall; // 关闭后重新显示的界面

    public void ReturnBtnClick()
    {
        throw new NotImplementedException();
    }
}
