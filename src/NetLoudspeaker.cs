using System;
using System.Collections.Generic;

// 喇叭（全服广播）
public class NetLoudspeaker
{
    public bool HallLouderReady;
    public bool RoomLouderReady;
    public List<object> louderRecords = new List<object>();

    // 显示下一条喇叭消息
    public void PlayLouder()
    {
        if (louderRecords.Count == 0)
        {
            return;
        }
        throw new NotImplementedException();
    }
}
