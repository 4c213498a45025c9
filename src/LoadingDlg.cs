/*
 * A spinner overlay rotates its image and hides itself after 30 seconds, or when it is closed with
 * the same ShowType it was shown with.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingDlg : MonoBehaviour
{
    public Image loadingImage;
    RectTransform rectTran;

    public enum ShowType
    {
        eJoinRoom = 1,
        eNone,
    }

    ShowType curShowType = ShowType.eNone;

    const int rotateSpeed = 5;

    float loadingWaitTime = 0.0f;

    int i = 0;

    void Start()
    {
        rectTran = loadingImage.GetComponent<RectTransform>();
    }

    void Update()
    {
        loadingWaitTime += Time.deltaTime;

        // Thirty seconds after the last timer reset, the dialog closes on its own.
        if (loadingWaitTime > 30f)
        {
            CloseDlg();
            return;
        }

        i += 1;

        // Rotation is counted in frames, 30 degrees every fifth frame, so the spin speed depends
        // on frame rate.
        if (i % rotateSpeed == 0)
        {
            rectTran.Rotate(Vector3.forward, 30);
        }
    }

    public void ShowLoadingDlg(ShowType showType)
    {
        if (showType != ShowType.eNone)
        {
            curShowType = showType;
        }

        //防止加载界面没有显示
        if (GameObject.Find("Canvas").transform.Find("LoadingDlg") != null)
        {
            // The timer resets only if a LoadingDlg child exists under Canvas; this method does
            // not activate the dialog itself.
            loadingWaitTime = 0.0f;
        }
    }

    public void CloseLoadingDlg(ShowType showType)
    {
        // A close for a different type is ignored, and eNone only matches when no type has been
        // recorded.
        if (curShowType != showType)
        {
            return;
        }

        CloseDlg();
    }

    void CloseDlg()
    {
        curShowType = ShowType.eNone;
        gameObject.SetActive(false);
    }

}
