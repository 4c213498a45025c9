/*
 * Downloads an image URL in a coroutine and sets it as the sprite of a UI Image. An empty URL, a
 * download error, undecodable bytes or an Image destroyed meanwhile leave the old sprite in place.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// 异步下载网络图片到 Image（下载失败时保留原图）
public class AsyncImageDownload : MonoBehaviour
{
    public void SetAsyncImage(string url, Image image)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        StartCoroutine(DownloadImage(url, image));
    }

    public void SetAsyncRectangleImage(string url, RectangleImage image)
    {
        SetAsyncImage(url, image);
    }

    IEnumerator DownloadImage(string url, Image image)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error) && image != null)
        {
            // LoadImage resizes the 2x2 texture to the decoded image's size and returns false for
            // bytes it cannot decode.
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(www.bytes))
            {
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        www.Dispose();
    }
}
