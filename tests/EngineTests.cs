/*
 * Runs the base game control's message queue, its toast and a horizontal loop scroll list against
 * the engine's stepped frames. Each test first calls Hall, which resets the engine and its
 * registrations and loads the hall scene, so every test starts from the same state. The assembly
 * attribute keeps the tests sequential because the engine and Cell.filled are static. QueueControl
 * records each message it handles and completes it after one second of game time, so the queue's
 * timing can be read from its list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every job rests on: AlvaraGameControl's message queue and toast, and the loop list.
/// </summary>
public class EngineTests
{
    /// <summary>
    /// Completing each message with InvokeCompleteMessage(1f) means the next held message is
    /// handled only once a second of game time has passed.
    /// </summary>
    class QueueControl : AlvaraGameControl
    {
        public List<string> handled = new List<string>();

        public override void ReceiveAMessage(string message)
        {
            handled.Add(message);
            InvokeCompleteMessage(1f);
        }
    }

    class Cell : MonoBehaviour
    {
        /// <summary>
        /// Static so that every cell instantiated from the prefab writes to one shared record; the
        /// loop list test clears it before filling.
        /// </summary>
        public static List<int> filled = new List<int>();

        /// <summary>
        /// Receives the index of the cell being filled; the test checks both the order of indexes
        /// and the text written here.
        /// </summary>
        void ScrollCellIndex(int idx)
        {
            filled.Add(idx);
            GetComponent<Text>().text = "cell " + idx;
        }
    }

    static void Hall()
    {
        Engine.Reset();
        Engine.ClearRegistrations();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Hall");
        // One frame is stepped after LoadScene so the hall scene exists before a test adds objects
        // under its canvas.
        Engine.Step(HostApp.FrameTime);
    }

    [Fact]
    public void MessagesAreHandledOneAtATimeInOrder()
    {
        Hall();
        QueueControl control = new GameObject("Game").AddComponent<QueueControl>();
        control.HoldAMessage("a");
        control.HoldAMessage("b");
        control.HoldAMessage("c");
        // Only "a" is handled at once because the queue was idle; "b" and "c" wait for it to
        // complete.
        Assert.Equal(new[] { "a" }, control.handled);
        Engine.Run(0.9f);
        Assert.Equal(new[] { "a" }, control.handled);
        Engine.Run(0.2f);
        // At 1.1 s in total, the one-second completion of "a" has fired and "b" is handled.
        Assert.Equal(new[] { "a", "b" }, control.handled);
        Engine.Run(1.1f);
        Assert.Equal(new[] { "a", "b", "c" }, control.handled);
        Engine.Run(2f);
        control.HoldAMessage("d");
        // After the queue has drained, a newly held message is handled immediately again.
        Assert.Equal(new[] { "a", "b", "c", "d" }, control.handled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ToastBoxFitsItsText()
    {
        Hall();
        QueueControl control = new GameObject("Game").AddComponent<QueueControl>();
        // 10 ASCII characters at font size 30 advance 15 each: 150 wide, so the box is 270 by 80.
        control.ShowToast("0123456789");
        GameObject toast = GameObject.Find("Canvas/toast(Clone)");
        Assert.Equal(new Vector2(270, 80), ((RectTransform)toast.transform).sizeDelta);
        Assert.Equal("0123456789", toast.transform.Find("Text").GetComponent<Text>().text);
        Engine.Run(0.4f);
        // By 0.4 s the toast has moved to y 200, compared to one decimal place.
        Assert.Equal(200f, toast.transform.localPosition.y, 1);
        Engine.Run(1.2f);
        // By 1.6 s in total the toast is hidden; the next ShowToast brings back this same object.
        Assert.False(toast.activeSelf);

        // 20 wide characters are 600 wide: two lines of 380, so the box is 500 by 120.
        control.ShowToast("一二三四五六七八九十一二三四五六七八九十", 2f);
        Assert.Equal(new Vector2(500, 120), ((RectTransform)toast.transform).sizeDelta);
        Assert.True(toast.activeSelf);
    }

    [Fact]
    public void HorizontalLoopListFillsCellsThroughItsSources()
    {
        Hall();
        Cell.filled.Clear();
        Engine.RegisterResource("Cells/cell", Engine.Prefab("cell", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            root.AddComponent<Text>();
            root.AddComponent<Cell>();
        }));
        GameObject list = Build.Node(GameObject.Find("Canvas").transform, "List");
        ((RectTransform)list.transform).sizeDelta = new Vector2(350, 100);
        GameObject content = Build.Node(list.transform, "Content");
        LoopHorizontalScrollRect rect = list.AddComponent<LoopHorizontalScrollRect>();
        rect.content = (RectTransform)content.transform;
        // The pool holds 2, fewer than the four cells the view needs.
        rect.prefabSource = new LoopScrollPrefabSource { prefabName = "Cells/cell", poolSize = 2 };
        rect.totalCount = 10;
        rect.RefillCells();
        Engine.Step(HostApp.FrameTime);
        // 350 wide view, 100 wide cells: four cells cover it, filled in index order.
        Assert.Equal(new[] { 0, 1, 2, 3 }, Cell.filled);
        Assert.Equal(4, content.transform.childCount);
        Assert.Equal("cell 3", content.transform.GetChild(3).GetComponent<Text>().text);

        // Lowering totalCount and refilling leaves just two children under the content.
        rect.totalCount = 2;
        rect.RefillCells();
        Assert.Equal(2, content.transform.childCount);
        Assert.Empty(Engine.Exceptions);
    }
}
