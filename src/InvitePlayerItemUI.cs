/*
 * Shows one invite candidate in a loop scroll cell and records whether it is ticked. The static
 * userType, set by InviteSubDlg before a refill, picks the source for every cell: 1 reads
 * FriendData's friend list and 2 reads the recent online users in userData. Toggling writes
 * isSelected back to the shown entry, and the invite button later collects those entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class XPRecentOnlineUserBean
{
	public RecentOnlineUserBean bean;
	public bool isSelected;

	public XPRecentOnlineUserBean()
	{
	}
}

public class RecentOnlineUserBean : UserGameData
{
    public int gold;
    public int stone;
    public int meili;
    public string phonenum;
    public string iconurl;
    public string nickname;
}

public class InvitePlayerItemUI : MonoBehaviour 
{
	private FriendData.FriendBean xpBean;
	private XPRecentOnlineUserBean xpRecentBean;
	/// <summary>
	/// Shared by all cells. Any other value makes ScrollCellIndex and OnValueChange do nothing.
	/// </summary>
	public static int userType = 0;


	void ScrollCellIndex (int idx) 
	{
		if(userType == 1)
		{
			// An index past the end of the list is ignored, and the cell keeps its old content.
			if(idx >= FriendData.Instance().FriendDefaultList.Count)
			{
				return;
			}
			
			FriendData.FriendBean bean = FriendData.Instance().FriendDefaultList[idx];
			Refresh(bean);
			return;
		}
		if(userType == 2)
		{
			if(idx >= NetManager.Instance().userData.recentOnlineUsersList.Count)
			{
				return;
			}
			
			XPRecentOnlineUserBean bean = (XPRecentOnlineUserBean)NetManager.Instance().userData.recentOnlineUsersList[idx];
			Refresh(bean);
			
			return;
		}
	}

	public void Refresh(FriendData.FriendBean bean)
	{
		// The bean is stored before the toggle is set, so if setting isOn raises OnValueChange,
		// the flag goes to this bean.
		xpBean = bean;
		
		RectangleImage im = transform.Find ("Head/Avatar").GetComponent<RectangleImage>() ;
		
		GetComponent<AsyncImageDownload>().SetAsyncRectangleImage(xpBean.iconurl, im);
		
		transform.Find ("Head/Nickname").GetComponent<Text> ().text = xpBean.nickname;
		
		GetComponent<Toggle>().isOn = xpBean.isSelected;
	}

	public void Refresh(XPRecentOnlineUserBean bean)
	{
		xpRecentBean = bean;
		
		RectangleImage im = transform.Find ("Head/Avatar").GetComponent<RectangleImage>() ;
		
		GetComponent<AsyncImageDownload>().SetAsyncRectangleImage(xpRecentBean.bean.iconurl, im);
		
		transform.Find ("Head/Nickname").GetComponent<Text> ().text = xpRecentBean.bean.nickname;
		
		GetComponent<Toggle>().isOn = bean.isSelected;
	}

	public void OnValueChange(bool isOn)
	{
		if(userType == 1)
		{
			xpBean.isSelected = isOn;
			return;
		}
		if(userType == 2)
		{
			xpRecentBean.isSelected = isOn;
			return;
		}
	}
}
