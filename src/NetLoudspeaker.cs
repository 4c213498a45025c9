/*
 * Plays queued broadcast messages one at a time through the toast, removing each after its three
 * seconds and then starting the next.
 */
using System.Collections.Generic;
using DG.Tweening;

// 喇叭（全服广播）
public class NetLoudspeaker
{
    const float LouderShowTime = 3f; //每条喇叭消息显示的秒数

    public bool HallLouderReady;
    public bool RoomLouderReady;
    public List<string> louderRecords = new List<string>(); //排队的喇叭消息，第一条是正在播放的

    Sequence playing;

    // 依次显示排队的喇叭消息，显示完的从队列中去掉；正在播放时不重新开始
    public void PlayLouder()
    {
        // The playing sequence prevents a second, overlapping run; an empty queue ends the chain.
        if (playing != null || louderRecords.Count == 0)
        {
            return;
        }
        CommonFunc.ShowMessage(louderRecords[0], LouderShowTime);
        playing = DOTween.Sequence();
        playing.AppendInterval(LouderShowTime);
        playing.onComplete = () =>
        {
            playing = null;
            if (louderRecords.Count > 0)
            {
                louderRecords.RemoveAt(0);
            }
            // Re-entry shows the next queued message, or stops when none remain.
            PlayLouder();
        };
    }
}
