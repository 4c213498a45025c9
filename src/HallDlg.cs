/*
 * Runs the game hall screen. On first start it resets network receivers, sets the game's title
 * image, fetches the rule link and game tips, then takes one entry path (rejoin, jump-join, record
 * view, quick join or open room) from flags on NetManager. Each time the hall is shown, OnEnable
 * resets paging and schedules a room-list or competition-list request 0.25 s later. RefreshRooms
 * and GetBoardGameInnerRequestSuccess take the replies and update the shared userData and the
 * scroll view. Paging state (page, canBeLoadMore) is shared by SendFreshRoomList, RefreshRooms and
 * the drag callbacks, and the buttons switch sibling panels under the root Canvas by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using SG;
using UnityEngine.Events;

/// <summary>
/// Values run consecutively from Gobang = 1 to Yahtzee = 17. The integer gameid is cast to this
/// type, and SendGetBoardGameInnerRequest accepts only ids below 18.
/// </summary>
enum GameType
{
    Gobang = 1,
    Czech,
    Landlord,
    TienLen,
    MahJong,
    Uno,
    Memory,
    GeneRals,
    GeneRalsSM2,
    Othello,
    Chess,
    SanGong,
    MintMonopoly,
    CatanIsland,
	PopStarBattle,
	LongWang,
	Yahtzee,
}

public enum GameMode
{
    Multi,      //啥人都可以玩(包括掉线恢复)
    NetSingle,  //网络单机
    Rank,       //排位赛
    Match,      //约战赛
	LocalMulti, //本地多人
	LocalSingle, //本地单机
	Single,     //单机游戏
    Online,     //联网对战
    History,    //回放
    Guide,      //新手引导
}

/// <summary>
/// RequireComponent makes Unity add a LoopScrollRect to this object, while the room list itself is
/// drawn through the separate scrollView object's LoopVerticalScrollRect.
/// </summary>
[RequireComponent(typeof(LoopScrollRect))]
[DisallowMultipleComponent]
public class HallDlg : MonoBehaviour
{
    /// <summary>
    /// Next room-list page to request. It starts at 1, and RefreshRooms recomputes it from how many
    /// rooms are already loaded.
    /// </summary>
    int page = 1;//request page
    /// <summary>
    /// RefreshRooms clears this once the server reports fewer pages than page, and
    /// SendFreshRoomList then refuses to load more until a clearing refresh.
    /// </summary>
    bool canBeLoadMore = true;//这5页中是否还有数据
    /// <summary>
    /// Room picked in the list before the password prompt. OnClick_EnterPwdRoom looks the room up
    /// again by this id.
    /// </summary>
    public int clickedRoomID;
	/// <summary>
	/// Stays empty until a cached or fetched rule link arrives, and OnClick_Rule won't open the
	/// rule view while it is empty.
	/// </summary>
	private string ruleUrl = "";

    void OnEnable()
    {
        // Paging restarts every time the hall becomes active, so returning from another panel
        // reloads from page 1.
        page = 1;
        canBeLoadMore = true;

        if (NetManager.Instance().userData.competitionMode)
        {
            // Invoke finds the method by its name string, so renaming RefreshCompetitionRoomList
            // or RefreshRoomList silently stops the delayed request.
            Invoke("RefreshCompetitionRoomList", 0.25f);
        }
        else
        {
            Invoke("RefreshRoomList", 0.25f);
        }

		// The loudspeaker plays only when both the hall and the room messages are ready.
		if(NetManager.Instance().netLoudspeaker.HallLouderReady == true && 
			NetManager.Instance().netLoudspeaker.RoomLouderReady == true)
		{
			NetManager.Instance ().netLoudspeaker.PlayLouder ();
		}
    }

    void OnDestroy()
    {
        // Destroying the hall also destroys the ResourceManager object at once.
        CanvasController.DestoryObjImmediate(ResourceManager.Instance.gameObject);
    }

    //hall dialog created, call it the fist time
    void Start()
    {
		//hotfix:coroutine not go to end,hope the two clear be forced end.
		Canvas.ForceUpdateCanvases();
		// Runs before any of the requests below are sent.
		NetManager.Instance().netRecvMsg.ResetAllRecv();

		WebSendMessage.Instance().StopCheckUserSuspended();

        if (NetManager.Instance().systemConfigData != null && NetManager.Instance().systemConfigData.updateInfo != null
            && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            // The update dialog is skipped on iOS players, even when update info exists.
            EncyclopediaDlg.CreateUpdateDlg(GameObject.Find("Canvas").transform, updatePrefab);
        }

        RefreshGameName();
        RefreshRightSide();
		SendGetBoardGameInnerRequest(NetManager.Instance().userData.gameid);
		UpdateGameConfig();

        // In competition mode, a drag past either end of the list reloads the competition list
        // instead of paging.
        if (NetManager.Instance().userData.competitionMode)
        {
            //process in first coming,process in leave room or return from hall
            NetManager.Instance().joinRoomMode = false;

            //add drag callback
            DragScrollView ds = scrollView.GetComponent<DragScrollView>();
            ds.ResetCallback();
            ds._dragUpEndCallback.AddListener(RefreshCompetitionRoomList);
            ds._dragDownEndCallback.AddListener(RefreshCompetitionRoomList);
        }

        //still playing or we are playing,back to room
        if (NetManager.Instance().userData.bIsPlaying)
        {
            // The branches are checked in order and only the first match runs: an unfinished game
            // wins over a jump, a record view, a join request and a stored room.
            OnClick_Quick();
        }
        else if (NetManager.Instance().jumpMode)
        {
            // Each flag is cleared before it is acted on, so a later Start does not repeat the
            // same path.
            NetManager.Instance().jumpMode = false;
            RequestEnterRoomByJump();
        }
        else if (NetManager.Instance().enterRecordMode)
        {
            NetManager.Instance().enterRecordMode = false;
            ShowRecordDlg();
        }
        else if (NetManager.Instance().joinRoomMode)        //from other hall,quick join other room
        {
            NetManager.Instance().joinRoomMode = false;
            OnClick_Quick();
        }else if (NetManager.Instance().userData.curRoomData.roomid > 0)        //enter room first
        {
            // Reached only when no flag is set but a room id above 0 is stored. The hall hides
            // itself and opens the room panel.
            NetManager.Instance().userData.ClearOffLineRoomMember();
            EnterRoom();
            GameObject.Find("Canvas/Room").GetComponent<RoomDlg>().RefreshRoom();
        }
    }

	/// <summary>
	/// 获取游戏提示信息
	/// </summary>
	void UpdateGameConfig(){
		// The config request goes out only when no tip is cached for the current game id.
		GameData.GameTip gt = NetManager.Instance().userData.GetGameTipsByGameID (NetManager.Instance().userData.gameid);
		if (gt == null) {
			WebSendMessage.Instance().SendGetGameConfigService ();
		}
	}

	private void SendGetBoardGameInnerRequest(int gameid)
	{
		// Accepts ids 1 to 17, matching GameType, and only when the cached URL list has an entry
		// at gameid - 1; gameid 3, for example, reads index 2. Any other id leaves ruleUrl empty.
		if(gameid <= 0
		   || gameid >= 18
		   || gameid > NetManager.Instance().userData.gameRuleUrlList.Count)
		{
			return;
		}
		string str = NetManager.Instance().userData.gameRuleUrlList[gameid - 1];
		// An empty cache slot starts a web request, whose reply reaches
		// GetBoardGameInnerRequestSuccess. A filled slot is used directly.
		if (string.IsNullOrEmpty(str))
		{
			WWWForm form = new WWWForm();
			form.AddField("version", Application.version);
			form.AddField("boardGameId", gameid);
			StartCoroutine(WebManager.Instance().SendBoardWebRequest(form, "encyclopaedia/GetBoardGameInner", null));
		}
		else
		{
			ruleUrl = str;
		}
	}
	/// <summary>
	/// Success callback for the rule-link request. It expects the JSON shape shown below and casts
	/// gameRuleUrl to string.
	/// </summary>
	public void GetBoardGameInnerRequestSuccess(JsonData data)
	{
		//{"success":true,"error_message":{...},"data":{"gameRuleUrl":"..."}}
		ruleUrl = (string)data["data"]["gameRuleUrl"];
		// The value is cached under the gameid current when the reply arrives, so later hall
		// starts for that game skip the request.
		int gameid = NetManager.Instance().userData.gameid;
		NetManager.Instance().userData.gameRuleUrlList[gameid - 1] = ruleUrl;
	}

    void RefreshCompetitionRoomList()
    {
        // The delayed Invoke or a drag callback can fire after the hall has been hidden, and this
        // check drops the request then.
        if (gameObject.activeSelf == true)
        {
            WebSendMessage.Instance().SendGetRaceRoomListService(0);
        }
    }

	void RefreshRoomList()
	{
        if (gameObject.activeSelf == true)
        {
            SendFreshRoomList(true);
        }
	}

    public void SendFreshRoomList(bool isClear)
    {
        // isClear restarts at page 1 and turns loading back on. A load-more call (isClear false)
        // after the last page only shows a message.
        if (isClear)
        {
            page = 1;
            canBeLoadMore = true;
        }
        if (!canBeLoadMore)
        {
            CommonFunc.ShowMessage("没有更多房间了");
            return;
        }
        RefreshRoomRequest();        
    }
    public void RefreshRoomRequest()
	{
		WebSendMessage.Instance().SendGetRoomListService(page);
	}

	public void OnClick_Rule()
	{
		AudioManager.Instance().PlayBtnClick();

		if(string.IsNullOrEmpty(ruleUrl))
		{
			CommonFunc.ShowMessage("未获取到链接，请退出重试");
			return;
		}
		//Show Webview
		Transform canvasTra = GameObject.Find("Canvas").transform;
		// Any earlier rule view is destroyed immediately, not at the end of the frame, so the new
		// one is the only child named RuleIntroduce.
		Transform dlgTem = canvasTra.Find("RuleIntroduce");
		if(dlgTem != null)
		{
			GameObject.DestroyImmediate(dlgTem.gameObject);
		}

		GameObject ruleDlg = Instantiate(ruleIntroducePrefab) as GameObject;
        ruleDlg.name = "RuleIntroduce";
        ruleDlg.GetComponent<WebViewDlg_New>().Url = ruleUrl;
        ruleDlg.GetComponent<WebViewDlg_New>().transCall = transform;
        // Passing false keeps the prefab's local layout rather than its world position. The hall
        // is then hidden while the web view is open.
        ruleDlg.transform.SetParent(canvasTra, false);
		gameObject.SetActive(false);
	}

	public void OnClick_Share()
	{
		AudioManager.Instance().PlayBtnClick();
		CommonFunc.ShowMessage("暂时不支持分享");
	}

	public void OnClick_Competition()
	{
		AudioManager.Instance().PlayBtnClick();

		Transform tran = GameObject.Find("Canvas").transform;

		// Hides the bottom bar, the background and the hall, then shows the competition panel.
		// OnClick_ReturnNews reuses this in competition mode.
		tran.Find("HallBottom").gameObject.SetActive(false);
		tran.Find("Background").gameObject.SetActive(false);
		transform.gameObject.SetActive(false);
		tran.Find("Competition").gameObject.SetActive(true);
	}

	public void OnClick_CreatRoom()
	{
		AudioManager.Instance().PlayBtnClick();

		Transform tran1 = GameObject.Find("Canvas").transform;
		Transform createRoomDlgTra = tran1.Find("CreateRoom");
		createRoomDlgTra.gameObject.SetActive(true);

	}

    //AI off-line
    public void OnClick_AIGame()
    {
        AudioManager.Instance().PlayBtnClick();

        // Sets up an offline CatanIsland game for three players and stores it as nextSceneName
        // before loading the Switch scene.
        CatanIsland.GameSettingControl.Instance().mode = GameMode.Single;
        CatanIsland.GameSettingControl.Instance().playerNum = 3;
        SwitchScene.nextSceneName = "CatanIsland";
        SceneManager.LoadScene ("Switch");
    }

    public void OnClick_Quick()
    {
        AudioManager.Instance().PlayBtnClick();
		WebSendMessage.Instance().SendFastJoinRoomService();
    }

    public void SendCanJoinService(int roomid, string pwd)
    {
        WebSendMessage.Instance().SendJoinRoomService(roomid, pwd);
    }
    public void OnClick_CloseAskInputPwd()
    {
        transform.Find("AskInputPwd").gameObject.SetActive(false);
    }
    public void OnClick_EnterPwdRoom()
    {
        OnClick_CloseAskInputPwd();
        // Reads the InputField's displayed Text child.
        Text textInput = transform.Find("AskInputPwd/ImageBG/InputField/Text").GetComponent<Text>();
        string pwd = textInput.text;

        //判断弹窗时的房间还在
        RoomItemData roomItem = NetManager.Instance().userData.GetRoomItemDataByID(clickedRoomID);
        if(roomItem == null)
        {
            CommonFunc.ShowMessage("此房间已销毁，无法加入");
            return;
        }

        // The password is compared here against the cached room entry, and only a match sends the
        // join request.
        if(roomItem.password == pwd)
        {
            SendCanJoinService(clickedRoomID, pwd);
        } else
        {
            CommonFunc.ShowMessage("密码错误");
        }
    }
    public void OnClick_ConfirmReturnGame()
	{
		AudioManager.Instance().PlayBtnClick();

        GameObject.Find("Canvas/Hall/AskReturnGame").SetActive(false);
    }

    public void OnClick_CancelReturnGame()
	{
		AudioManager.Instance().PlayBtnClick();
        GameObject.Find("Canvas/Hall/AskReturnGame").SetActive(false);
    }

    public void OnClick_ReturnNews()
    {
        // Both branches first leave the current room and clear joinRoomMode.
        NetManager.Instance().RequestLeaveRoom();
		//!!!
		NetManager.Instance().joinRoomMode = false;

        if (NetManager.Instance().userData.competitionMode)
        {
            NetManager.Instance().userData.ResetCompetitionData();
            OnClick_Competition();
        }
        else
        {
            ConfirmDlg.CreatSplitConfirmDlg(confirmPrefab, "确定退出当前账号？", transform.parent, () => {

                CommonFunc.DeleteAccountInfo();

				NetManager.Instance().ResetAllClient();
                
                // userid is read here, before ResetData below runs, so that the push account can
                // be unset. A value of -1 is skipped.
                if(NetManager.Instance().userData.userid != -1)
                {
                    XLMiPush.unsetAccount(NetManager.Instance().userData.userid.ToString());
                }

                NetManager.Instance().userData.ResetData();
                // Keeps only the first loudspeaker record: with 5 records, RemoveRange(1, 4)
                // leaves one.
                if (NetManager.Instance().netLoudspeaker.louderRecords.Count > 1)
                {
                    NetManager.Instance().netLoudspeaker.louderRecords.RemoveRange(1, NetManager.Instance().netLoudspeaker.louderRecords.Count - 1);
                }

                SceneManager.LoadScene("Login");
            });
        }
    }

	public void OnClick_QuitGame(){
		// The inactive flag is sent before Application.Quit, which has no effect in the editor.
		ConfirmDlg.CreatSplitConfirmDlg(confirmPrefab, "确定退出应用？", transform.parent, () => {
			//关闭活跃标记
			WebSendMessage.Instance().SendChangeActiveService(false);
			Application.Quit();
		});
	}

	public void OnClick_ImageTrump()
	{
        // Does nothing while the system config has isOpenGame set to false.
        if(NetManager.Instance().systemConfigData.isOpenGame == false)
        {
            return;
        }
		GameObject.Find("Canvas").transform.Find("NotificationDlg").gameObject.SetActive(true);
	}

	[SerializeField]
	private GameObject ruleIntroducePrefab;
	[SerializeField]
	private GameObject scrollView;

	public void EnterRoom()
	{
		//Room
		Transform tran1 = GameObject.Find("Canvas").transform;
		// Hides the bottom bar and the hall, shows the Room panel, and sets its title from
		// curRoomData.
		tran1.Find("HallBottom").gameObject.SetActive(false);
		transform.gameObject.SetActive(false);
		Component roomTra = tran1.Find("Room");
		roomTra.gameObject.SetActive(true);
		roomTra.GetComponent<RoomDlg>().RefreshRoom();
		RoomData rd = NetManager.Instance().userData.curRoomData;
		roomTra.GetComponent<RoomDlg>().RefreshRoomTitle(rd.title);
	}

	public bool IsOnlineAIGame()
    {
		return false;
    }
    
    public bool PrepareOnlineAIGameData()
    {
        if (IsOnlineAIGame())
        {
            WebSendMessage.Instance().SendReadyService(NetManager.Instance().userData.curRoomData.roomid);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Takes the server's total page count and sizes the list from the roomItemDataList already
    /// stored in userData.
    /// </summary>
    public void RefreshRooms(int totalPage)
	{
		List<RoomItemData> data = NetManager.Instance ().userData.roomItemDataList;
        if (page == 1)
        {
            canBeLoadMore = true;
        }
        // A page past the total marks the end and leaves the scroll view unchanged.
        if (totalPage < page)
        {
            canBeLoadMore = false;
            return;
        }
        //next page
        if (data.Count >= 0)
        {
            // The next page is worked out from the rooms held, at 18 per page. 36 rooms gives 36 /
            // 18 + 1 = 3, and 40 rooms also gives 3, so a partly filled page is requested again.
            page = data.Count / 18 + 1;
        }else
        {
            page = 1;
        }
		// totalCount is set before Refill so the loop scroll builds one cell per stored room.
		scrollView.GetComponent<LoopVerticalScrollRect>().totalCount = data.Count ;
		scrollView.GetComponent<InitOnStart>().Refill ();
    }

	private void RefreshGameName()
	{
		// gameid is cast to GameType, and the enum name picks the sprite: gameid 3 is Landlord,
		// giving GameTitle/titleLandlord. An id outside the enum prints as its number.
		GameType type = (GameType)NetManager.Instance().userData.gameid;
		Sprite temSp = Resources.Load<Sprite>(string.Format ("GameTitle/title{0}", type.ToString()));
		transform.Find("Top/ImageBG/ImageTitle").GetComponent<Image>().sprite = temSp;
	}

    private void RefreshRightSide()
    {
        // Game id 13 is MintMonopoly in GameType, and the AI game button is hidden for it.
        if (NetManager.Instance().userData.gameid == 13)
        {
            transform.Find("RightSide/ButtonAIGame").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A drag past the bottom loads the next page, and a drag past the top reloads from page 1.
    /// </summary>
    public void OnDragUpEnd()
    {
        SendFreshRoomList(false);
    }

    public void OnDragDownEnd()
    {
        SendFreshRoomList(true);
    }

	public float lastClickTime;

	private void RequestEnterRoomByJump()
	{
		// Rejoins with the room id and password already stored in curRoomData.
		int roomid = NetManager.Instance ().userData.curRoomData.roomid;
		string pwd = NetManager.Instance ().userData.curRoomData.password;
		SendCanJoinService(roomid, pwd);
	}

	[SerializeField]
	private GameObject confirmPrefab;
	[SerializeField]
	private GameObject updatePrefab;

	void ShowRecordDlg()
	{
		//dirty operate ,change to recorder default
		gameObject.SetActive(false);

		// The leading slash finds Canvas only at the scene root. The record view is reached by
		// marking the bottom bar's personal page as showing, hiding Personal and showing
		// RecordInfo.
		Transform tran1 = GameObject.Find("/Canvas").transform;
		HallBottomDlg dlg = tran1.Find ("HallBottom").GetComponent<HallBottomDlg> ();
		dlg.ShowingPage = HallPageEnum.personal;

		tran1.Find("Personal").gameObject.SetActive(false);
		tran1.Find("RecordInfo").gameObject.SetActive(true);
	}
}
