/*
 * Drives the LoopScrollRect on the same object: fills its cells on Start, and refills or clears
 * them on request.
 */
using UnityEngine;
using UnityEngine.UI;

// 循环列表的启动与刷新（同一物体上的 LoopScrollRect）
public class InitOnStart : MonoBehaviour
{
    void Start()
    {
        Refill();
    }

    public void Refill()
    {
        GetComponent<LoopScrollRect>().RefillCells();
    }

    // 按新的 totalCount 重建列表
    public void Refresh()
    {
        GetComponent<LoopScrollRect>().RefillCells();
    }

    public void ClearScrollView()
    {
        GetComponent<LoopScrollRect>().ClearCells();
    }
}
