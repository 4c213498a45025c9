using System;
using System.Collections;
using LitJson;
using UnityEngine;

// Web 请求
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

    public IEnumerator SendBoardWebRequest(WWWForm form, string path, Action<JsonData> callback)
    {
        throw new NotImplementedException();
    }
}
