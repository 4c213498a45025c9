/*
 * Loads a scene packed in an asset bundle. A cached copy under persistentDataPath is used if
 * present; otherwise the bundle is downloaded with WWW and saved for later clicks, then the scene
 * named by sceneName is loaded asynchronously. The bundle sits in a static field, so it stays
 * loaded across scene changes and is replaced on the next click.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;

public class LoadAssetBundle : MonoBehaviour {

    public string sceneName = "SwitchTest";

    private string localUrl;
    private string bundleURL;

    /// <summary>
    /// The static field is shared by every instance and outlives scene loads.
    /// </summary>
    private static AssetBundle assetBundle;

	void Awake () {

        localUrl = Application.persistentDataPath + "/UpdateCacheAndroid/";
        bundleURL = "http://assets.example/assets/test/UpdateCacheAndroid/";
       
    }

    public void OnClick_Test()
    {
        string bundleName = "scenebundle";

        if (File.Exists(localUrl + bundleName))
        {
            Debug.Log("File Exist on Disk");
            if (null == assetBundle)
            {
                assetBundle = AssetBundle.LoadFromFile(localUrl + bundleName);

            }
            else
            {
                Debug.Log("unload");
                // Unity refuses to load a bundle that is already loaded, so the old one is
                // unloaded first. Passing true also destroys objects already loaded from it.
                assetBundle.Unload(true);
                assetBundle = AssetBundle.LoadFromFile(localUrl + bundleName);
            }

            SceneManager.LoadSceneAsync(sceneName);
        }
        else
        {
            Debug.Log("File do not Exist on Disk, begin to download");
            StartCoroutine(DownLoadAssetAndScene(bundleURL + bundleName, bundleName));
        }
    }

    IEnumerator DownLoadAssetAndScene(string path, string bundleName)
    {
        //下载AssetBundle
        WWW asset = new WWW(path);
        // Progress is logged every 0.2 seconds until the request finishes.
        while (!asset.isDone)
        {
            Debug.Log(string.Format("下载 {0} : {1:N1}%", path, asset.progress * 100));
            yield return new WaitForSeconds(0.2f);
        }

        //下载失败时不保存也不加载
        if (!string.IsNullOrEmpty(asset.error))
        {
            // On a download error nothing is saved or loaded, and the WWW object is released.
            asset.Dispose();
            yield break;
        }

        //保存AssetBundle的WWW.bytes至本地文件夹
        SaveAsset2LocalFile(localUrl, bundleName, asset.bytes, asset.bytes.Length);

        //加载此assetbundle
        assetBundle = asset.assetBundle;
        // The file was saved above, so the next click takes the disk path. The scene loads after
        // the bundle is assigned.
        SceneManager.LoadSceneAsync(sceneName);

        //释放WWW对象
        asset.Dispose();
    }

    void SaveAsset2LocalFile(string path, string fileName, byte[] info, int length)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        // Any existing file is deleted and recreated, so the first length bytes of info replace
        // the old content.
        FileInfo t = new FileInfo(path + "/" + fileName);
        if (t.Exists)
        {
            t.Delete();
        }
        FileStream fs = t.Create();
        fs.Write(info, 0, length);
        fs.Flush();
        fs.Close();
        fs.Dispose();

        Debug.Log(fileName + "成功保存到本地~");
    }
}
