using UnityEngine;
using UnityEngine.Events;

// 列表拖到底/顶松手后的回调
public class DragScrollView : MonoBehaviour
{
    public UnityEvent _dragUpEndCallback = new UnityEvent();
    public UnityEvent _dragDownEndCallback = new UnityEvent();

    public void ResetCallback()
    {
        _dragUpEndCallback.RemoveAllListeners();
        _dragDownEndCallback.RemoveAllListeners();
    }
}
