/*
 * Intermediate scene that, on Start, loads the scene named in the static nextSceneName, then asks
 * the persistent GlobalListener, if found, to play its loudspeaker; nextSceneName must be set
 * before this scene starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// "Switch" 场景：切换到 nextSceneName
public class SwitchScene : MonoBehaviour
{
    public static string nextSceneName;

    void Start()
    {
        SceneManager.LoadScene(nextSceneName);

        // GlobalListener 在第一个场景创建并 DontDestroyOnLoad
        GameObject listener = GameObject.Find("GlobalListener");
        if (listener != null)
        {
            listener.GetComponent<GlobalListener>().PlayLoudspeakerAfterLoadGame();
        }
    }
}
