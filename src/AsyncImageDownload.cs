using System;
using UnityEngine;
using UnityEngine.UI;

// 异步下载网络图片到 Image
public class AsyncImageDownload : MonoBehaviour
{
    public void SetAsyncImage(string url, Image image)
    {
        throw new NotImplementedException();
    }

    public void SetAsyncRectangleImage(string url, RectangleImage image)
    {
        throw new NotImplementedException();
    }
}
