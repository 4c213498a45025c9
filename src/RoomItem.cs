/*
 * A room list cell: ScrollCellIndex binds it to the entry at that index in the shared room list. A
 * click either joins at once with an empty password, or stores the room id on HallDlg and opens
 * the hall's password prompt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 大厅房间列表中的一项：显示房间，点击加入（有密码的房间先输入密码）
public class RoomItem : MonoBehaviour
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private GameObject imageLock;

    private RoomItemData room;

    void ScrollCellIndex(int idx)
    {
        List<RoomItemData> rooms = NetManager.Instance().userData.roomItemDataList;
        // An index past the end of the list leaves the cell showing its previous room.
        if (idx >= rooms.Count)
        {
            return;
        }
        room = rooms[idx];
        title.text = room.title;
        imageLock.SetActive(!string.IsNullOrEmpty(room.password));
    }

    public void OnClick_Room()
    {
        AudioManager.Instance().PlayBtnClick();
        HallDlg hall = GameObject.Find("Canvas/Hall").GetComponent<HallDlg>();
        if (string.IsNullOrEmpty(room.password))
        {
            hall.SendCanJoinService(room.roomid, "");
            return;
        }
        // 密码由 HallDlg.OnClick_EnterPwdRoom 核对
        hall.clickedRoomID = room.roomid;
        Transform ask = hall.transform.Find("AskInputPwd");
        // The input is cleared so text from a previous attempt is not reused.
        ask.Find("ImageBG/InputField").GetComponent<InputField>().text = "";
        ask.gameObject.SetActive(true);
    }
}
