/*
 * Runs the invite panel. Two toggle tabs switch between friends (type 1) and recently online
 * players (type 2), and each loads through a request whose success callback fills shared lists and
 * refills the scroll view. The local userType and the static InvitePlayerItemUI.userType are kept
 * in step, so cells read the list the tab shows. OnClick_Invite joins the selected ids with commas
 * and sends them with the current room's id, password and title, and a success closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class InviteSubDlg : MonoBehaviour 
{
	/// <summary>
	/// The tab in view: 1 for friends, 2 for recent online users. The callbacks check it, so a
	/// reply for the other tab is stored but not shown.
	/// </summary>
	private int userType = 1;

	void Start()
	{
		userType = 1;
		GetFriendList();
	}

	public void OnValueChanged(bool isOn)
	{
		// Both tab toggles call this. The event of the toggle turning off is ignored, so the work
		// runs once per switch.
		if(isOn == false)
		{
			return;
		}
		
		// The list is cleared before the new request, so the old tab's cells don't stay while the
		// reply is pending.
		transform.Find ("Info/ScrollView").GetComponent<InitOnStart>().ClearScrollView();
		
		Transform tran = transform.Find ("Info/ToggleGroup");
		
		if(tran.GetChild(0).GetComponent<Toggle>().isOn == true)
		{
			userType = 1;
			GetFriendList();
			
			tran.GetChild(0).Find ("Label").GetComponent<Text>().color = CommonFunc.HexToColor("ffffffff");
			tran.GetChild(1).Find ("Label").GetComponent<Text>().color = CommonFunc.HexToColor("0f739dff");
		}
		if(tran.GetChild(1).GetComponent<Toggle>().isOn == true)
		{
			userType = 2;
			WebSendMessage.Instance().SendQueryRecentOnlineUsers();
			
			tran.GetChild(0).Find ("Label").GetComponent<Text>().color = CommonFunc.HexToColor("0f739dff");
			tran.GetChild(1).Find ("Label").GetComponent<Text>().color = CommonFunc.HexToColor("ffffffff");
		}
	}
	
	public void QueryRecentOnlineUsersSuccess(JsonData data)
	{
		// JsonData is turned back into text and parsed into typed beans, matched by field name.
		List<RecentOnlineUserBean>  beans = JsonMapper.ToObject<List<RecentOnlineUserBean> >(JsonMapper.ToJson(data));
		
		// The stored list is cleared before adding, so each reply replaces earlier results, and
		// every new entry starts unselected.
		NetManager.Instance().userData.recentOnlineUsersList.Clear();
		if(beans != null && beans.Count > 0)
		{
			foreach(RecentOnlineUserBean bean in beans)
			{
				XPRecentOnlineUserBean xpBean = new XPRecentOnlineUserBean();
				
				xpBean.bean = bean;
				xpBean.isSelected = false;
				
				NetManager.Instance().userData.UpdateRecentOnlineUsersData(xpBean);
			}
			
			// The count is checked again after adding, and the list is shown only if the recent
			// tab is still open.
			if(NetManager.Instance().userData.recentOnlineUsersList.Count > 0)
			{
				 if(userType == 2)
				{
					ShowRecentUserList();
				}
			}
			else
			{
				CommonFunc.ShowMessage("暂时没有符合的玩家");
			}
		}
		
		else
		{
			CommonFunc.ShowMessage("暂时没有符合的玩家");
		}
	}

	public void OnClick_Close()
	{
		AudioManager.Instance().PlayBtnClick();

		Destroy(gameObject);
	}

	public void OnClick_Invite()
	{
		Debug.Log("OnClick_Invite");
		AudioManager.Instance().PlayBtnClick();

		string targetUserids = "";
		
		if(userType == 1)
		{
			if(FriendData.Instance().FriendDefaultList.Count == 0)
			{
				return;
			}
			// Inviting friends needs a current room id above 0.
			if(NetManager.Instance().userData.curRoomData.roomid <= 0)
			{
				CommonFunc.ShowMessage("获取邀请信息异常，请退出游戏再试");
				return;
			}

			List<string> temIDList = new List<string> ();

			for(int i = 0; i < FriendData.Instance().FriendDefaultList.Count; i++)
			{
				FriendData.FriendBean bean = FriendData.Instance().FriendDefaultList[i];
				if(bean.isSelected == true)
				{
					temIDList.Add (bean.friendid.ToString());
					// Friend invites send gameuserid values, while temIDList of friendid values
					// only counts the selections.
					targetUserids += bean.gameuserid + ",";
				}
			}
			if(string.IsNullOrEmpty(targetUserids) == false)
			{
				// Drops the trailing comma: selected ids 11 and 42 build 11,42, and leave 11,42.
				targetUserids = targetUserids.Remove(targetUserids.Length - 1, 1);
			}
			
			Debug.Log("targetUserids1 = " + targetUserids);
			if(temIDList.Count == 0)
			{
				CommonFunc.ShowMessage("你还没有选择好友~！");
				return;
			}
			
		}
		
		else if(userType == 2)
		{
			if(NetManager.Instance().userData.recentOnlineUsersList.Count == 0)
			{
				return;
			}

            
            for (int i = 0; i < NetManager.Instance().userData.recentOnlineUsersList.Count; i++)
			{
				XPRecentOnlineUserBean bean = (XPRecentOnlineUserBean)NetManager.Instance().userData.recentOnlineUsersList[i];
				if(bean.isSelected == true && bean.isSelected == true)
				{
					targetUserids += bean.bean.userid + ",";
				}
			}
			if(string.IsNullOrEmpty(targetUserids) == false)
			{
				targetUserids = targetUserids.Remove(targetUserids.Length - 1, 1);
			}
			else
			{
				CommonFunc.ShowMessage("你还没有选择玩家~！");
				return;
			}
			
			Debug.Log("targetUserids2 = " + targetUserids);
		}
		else
		{
			CommonFunc.ShowMessage("邀请异常，请稍后再试");
			return;
		}

        UserData data = NetManager.Instance().userData;
		// userType goes with the ids, which are gameuserid values for type 1 and userid values for
		// type 2.
		WebSendMessage.Instance().SendInviteUsers(targetUserids,
                                                    data.nickname,
                                                    CommonFunc.GetGameChineseName(data.gameid),
                                                    data.curRoomData.roomid,
                                                    data.curRoomData.password,
                                                    data.curRoomData.title,
                                                    userType);
	}
	
	public void GetFriendList()
	{
		WebSendMessage.Instance().SendGangsdkGetFriendListRequest();
	}
	
	/// <summary>
	/// Gangs the SDKG et friends success callback.
	/// </summary>
	public void GangSDKGetFriendsSuccessCallback()
    {
		List<FriendData.FriendBean> beans = FriendData.Instance().FriendDefaultList;
		// Reads the friend list already stored in FriendData. An empty list shows a prompt to add
		// friends.
		if(beans != null && beans.Count > 0)
		{
			if(beans.Count > 0)
			{
				if(userType == 1)
				{
					ShowFriendList();
				}
			}
			else
			{
				CommonFunc.ShowMessage("你还有没添加好友，添加好友后可查看");
			}
		}
		else
		{
			CommonFunc.ShowMessage("你还有没添加好友，添加好友后可查看");
		}
    }
	
	/// <summary>
	/// Invites the user success.
	/// </summary>
    public void InviteUserSuccess()
    {
		CommonFunc.ShowMessage("邀请成功");
		// The panel is destroyed immediately after a successful invite.
		DestroyImmediate(gameObject);
    }

    public void InviteUserFailure()
    {

    }

   void ShowFriendList()
	{
		// The cells' shared type is set before totalCount and Refresh, so the new cells read the
		// friend list.
		InvitePlayerItemUI.userType = 1;
		Transform scrollViewTra = transform.Find ("Info/ScrollView");
		
		if(scrollViewTra != null && FriendData.Instance().FriendDefaultList.Count > 0)
		{
			scrollViewTra.GetComponent<LoopVerticalScrollRect> ().totalCount = FriendData.Instance().FriendDefaultList.Count;
			scrollViewTra.GetComponent<InitOnStart>().Refresh ();
		}
	}
	
	void ShowRecentUserList()
	{
		InvitePlayerItemUI.userType = 2;
		Transform scrollViewTra = transform.Find ("Info/ScrollView");
		
		if(scrollViewTra != null && NetManager.Instance().userData.recentOnlineUsersList.Count > 0)
		{
			scrollViewTra.GetComponent<LoopVerticalScrollRect> ().totalCount = NetManager.Instance().userData.recentOnlineUsersList.Count;
			scrollViewTra.GetComponent<InitOnStart>().Refresh ();
		}
	}
	
}
