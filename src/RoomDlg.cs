using System;
using UnityEngine;

// 房间页
public class RoomDlg : MonoBehaviour
{
    public void RefreshRoom()
    {
        throw new NotImplementedException();
    }

    public void RefreshRoomTitle(string title)
    {
        throw new NotImplementedException();
    }

    public void RefreshVoiceStatus()
    {
        throw new NotImplementedException();
    }

    public void OnClick_Return()
    {
        throw new NotImplementedException();
    }
}
