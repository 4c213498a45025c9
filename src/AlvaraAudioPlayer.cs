/*
 * Plays one clip at a time on a single AudioSource and keeps it muted while the music switch is
 * off or voice chat is speaking, checking on Awake and again every frame.
 */
using UnityEngine;
public class AlvaraAudioPlayer : MonoBehaviour {

    public AudioClip[] sounds;
    public AudioSource player;

    //设置音频状态
    private bool muteState;

    //播放指定的声音
    public void playSound(AudioClip theClip) {
        if (player.isPlaying) {
            player.Stop();
        }
        player.clip = theClip;
        player.Play();
    }

    //音频状态变化
    void Awake() {
        // muteState flips only when it disagrees with the wanted state, so player.mute is written
        // only when that changes.
        if (muteState != (!NetManager.Instance().userData.musicSwitcher || NetManager.Instance().userData.rtmpSpeaking)) {
            muteState = !muteState;
            player.mute = muteState;
        }
    }
    void Update() {
        if (muteState != (!NetManager.Instance().userData.musicSwitcher || NetManager.Instance().userData.rtmpSpeaking)) {
            muteState = !muteState;
            player.mute = muteState;
        }
    }
}
