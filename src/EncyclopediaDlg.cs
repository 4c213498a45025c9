using System;
using UnityEngine;

// 百科（版本更新提示）
public class EncyclopediaDlg : MonoBehaviour
{
    public static void CreateUpdateDlg(Transform parent, GameObject updatePrefab)
    {
        throw new NotImplementedException();
    }
}
