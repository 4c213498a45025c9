// 大厅底部栏的页面
public enum HallPageEnum
{
    /// <summary>
    /// The order must match HallBottomDlg.pageNames, which is indexed by these values.
    /// </summary>
    hall,
    rank,
    shop,
    friend,
    personal,
}
