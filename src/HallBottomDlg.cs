using UnityEngine;

// 大厅底部栏
public class HallBottomDlg : MonoBehaviour
{
    public HallPageEnum ShowingPage;
}
