/*
 * Fires one of two events when a drag ends, chosen by whether the pointer was released above or
 * below where it was pressed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// 列表拖到底/顶松手后的回调：向上拖（看后面的）松手为 up，向下拉（回到顶部刷新）松手为 down
public class DragScrollView : MonoBehaviour, IEndDragHandler
{
    public UnityEvent _dragUpEndCallback = new UnityEvent();
    public UnityEvent _dragDownEndCallback = new UnityEvent();

    public void ResetCallback()
    {
        // Removes only listeners added from code; listeners wired in the Inspector stay.
        _dragUpEndCallback.RemoveAllListeners();
        _dragDownEndCallback.RemoveAllListeners();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Screen y grows upward; a release exactly level with the press fires neither event.
        if (eventData.position.y > eventData.pressPosition.y)
        {
            _dragUpEndCallback.Invoke();
        }
        else if (eventData.position.y < eventData.pressPosition.y)
        {
            _dragDownEndCallback.Invoke();
        }
    }
}
