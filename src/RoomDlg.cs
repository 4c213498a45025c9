/*
 * Fills the room page from NetManager's shared user data. Seat labels come from the member list,
 * and every seat refresh also refreshes the microphone and speaker labels from GVoiceController.
 * Leaving sends the leave request first, then swaps this page for the hall panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 房间页：房间名、座位上的玩家、语音状态
public class RoomDlg : MonoBehaviour
{
    // 每个座位一格（PlayerInfoRoot 的第 seatNum 个子物体），空座位显示等待
    public void RefreshRoom()
    {
        List<RoomMemberData> members = NetManager.Instance().userData.roomMemberDataList;
        Transform seats = transform.Find("PlayerInfoRoot");
        // Seats are matched by child index, so a member whose seatNum is at or beyond the child
        // count is never shown; e.g. with 4 seats and members at 0 and 2, seats 1 and 3 show the
        // waiting text.
        for (int i = 0; i < seats.childCount; i++)
        {
            RoomMemberData member = members.Find(m => m.seatNum == i);
            string text = "等待加入";
            if (member != null)
            {
                text = member.offLine ? member.nickName + "（离线）" : member.nickName;
            }
            seats.GetChild(i).GetComponent<Text>().text = text;
        }
        RefreshVoiceStatus();
    }

    public void RefreshRoomTitle(string title)
    {
        transform.Find("ImageTop/Title").GetComponent<Text>().text = title;
    }

    // 连麦后麦克风、扬声器的开关
    public void RefreshVoiceStatus()
    {
        GVoiceController voice = GVoiceController.Instance();
        // Without a voice controller, both labels read off.
        bool mic = voice != null && voice.GetMicStatus();
        bool speaker = voice != null && voice.GetSpeakerStatus();
        transform.Find("Voice/Mic").GetComponent<Text>().text = mic ? "麦克风：开" : "麦克风：关";
        transform.Find("Voice/Speaker").GetComponent<Text>().text = speaker ? "扬声器：开" : "扬声器：关";
    }

    // 离开房间，回到大厅
    public void OnClick_Return()
    {
        AudioManager.Instance().PlayBtnClick();
        NetManager.Instance().RequestLeaveRoom();
        gameObject.SetActive(false);

        Transform canvas = GameObject.Find("Canvas").transform;
        canvas.Find("Hall").gameObject.SetActive(true);
        canvas.Find("HallBottom").gameObject.SetActive(true);
    }
}
