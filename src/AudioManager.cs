/*
 * Lazily created singleton that plays the button click sound through one AudioSource on an object
 * kept across scene loads. A missing clip is looked up again on each call, and nothing plays until
 * it loads.
 */
using UnityEngine;

// 界面音效
public class AudioManager
{
    private static AudioManager instance;
    public static AudioManager Instance()
    {
        if (instance == null)
        {
            instance = new AudioManager();
        }
        return instance;
    }

    private AudioSource source;
    private AudioClip btnClick;

    // 按钮点击音效；没有音效资源时不播放，关闭音乐时静音
    public void PlayBtnClick()
    {
        if (btnClick == null)
        {
            btnClick = Resources.Load<AudioClip>("Sounds/btnClick");
            if (btnClick == null)
            {
                return;
            }
        }
        if (source == null)
        {
            GameObject go = new GameObject("AudioManager");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
        }
        // Mute follows the user's music switch on every play, so NetManager's userData must be set
        // by then.
        source.mute = !NetManager.Instance().userData.musicSwitcher;
        source.clip = btnClick;
        source.Play();
    }
}
