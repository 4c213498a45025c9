/*
 * Posts forms to the web server and routes each JSON reply. A reply with success true goes whole
 * to the success callback; false goes to the failure callback or an error toast; an unreadable
 * reply only shows a network error. Requests run as coroutines on a hidden persistent object owned
 * by this singleton.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

// Web 请求：表单发到 Web 服务器（NetManager.webServerUrl + path），
// 回复为 {"success":..., "error_message":..., "data":...}
public class WebManager
{
    private static WebManager instance;
    public static WebManager Instance()
    {
        if (instance == null)
        {
            instance = new WebManager();
        }
        return instance;
    }

    // 跑请求协程的常驻物体（切换场景时保留，引擎重置后重新创建）
    private class Runner : MonoBehaviour
    {
    }
    private Runner runner;

    // WebSendMessage 的请求：成功时把回复交给 onSuccess；失败时交给 onFailure，没有 onFailure 就提示 error_message
    public void Send(WWWForm form, string path, Action<JsonData> onSuccess, Action<JsonData> onFailure = null)
    {
        // Created on the first send and kept across scene loads; Unity's null check also recreates
        // it if the object was destroyed.
        if (runner == null)
        {
            GameObject go = new GameObject("WebManager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        runner.StartCoroutine(Request(form, path, onSuccess, onFailure));
    }

    // 不再等待还没回复的请求
    public void StopRequests()
    {
        if (runner != null)
        {
            // Stopped requests never call back, neither on success nor on failure.
            runner.StopAllCoroutines();
        }
    }

    // 界面自己跑的请求；callback 为空时交给等待这个路径的界面
    public IEnumerator SendBoardWebRequest(WWWForm form, string path, Action<JsonData> callback)
    {
        if (callback == null && path == "encyclopaedia/GetBoardGameInner")
        {
            callback = reply =>
            {
                GameObject hall = GameObject.Find("Canvas/Hall");
                if (hall != null)
                {
                    hall.GetComponent<HallDlg>().GetBoardGameInnerRequestSuccess(reply);
                }
            };
        }
        // Only the enumerator is returned, so the caller starts it on its own object and
        // StopRequests does not affect it.
        return Request(form, path, callback, null);
    }

    private IEnumerator Request(WWWForm form, string path, Action<JsonData> onSuccess, Action<JsonData> onFailure)
    {
        WWW www = new WWW(NetManager.webServerUrl + path, form);
        yield return www;

        JsonData reply = null;
        try
        {
            reply = JsonMapper.ToObject(www.text);
        }
        catch (JsonException)
        {
        }
        // Transport errors, non-JSON text or a reply without success all end here, and no callback
        // runs.
        if (reply == null || !reply.IsObject || !reply.ContainsKey("success"))
        {
            CommonFunc.ShowMessage("网络连接失败，请稍后重试");
            yield break;
        }

        if ((bool)reply["success"])
        {
            if (onSuccess != null)
            {
                onSuccess(reply);
            }
        }
        else if (onFailure != null)
        {
            onFailure(reply);
        }
        else
        {
            // Falls back to a generic text when error_message is missing or not a string.
            JsonData message = reply.ContainsKey("error_message") ? reply["error_message"] : null;
            CommonFunc.ShowMessage(message != null && message.IsString ? (string)message : "请求失败");
        }
    }
}
