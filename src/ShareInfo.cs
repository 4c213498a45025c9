/// <summary>
/// Holds fixed share and screenshot caption strings as constants, plus per-instance share link,
/// image path, screenshot title and QR fields.
/// </summary>
public class ShareInfo{

    public    const string shareTitle = "经典桌游在线玩";
    public    const string shareText = "点击网页链接下载，快来与我一决高下！";
    public    const string screenshotText = "经典在线对战桌游";
    public    const string screenshotQRText = "立刻扫码下载与我一决高下";
	public string shareUrl;
	public string shareImagePath;
	public string screenshotTitle;
	public string screenshotQR;
}
