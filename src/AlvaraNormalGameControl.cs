/*
 * Abstract game scene controller adding exit and surrender confirmation dialogs on top of the
 * message-queue base. Each button handler plays the normal click sound before showing or hiding
 * its dialog; what confirming an exit does is left to each subclass, while confirming surrender
 * closes the dialog and sends a room message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Vectrosity;
using DG.Tweening;
using UnityEngine.SceneManagement;
using LitJson;

public abstract class AlvaraNormalGameControl : AlvaraGameControl {

    public GameObject btn_mic;
    public GameObject btn_voice;
    public Sprite sprite_micOn;
    public Sprite sprite_micOff;
    public Sprite sprite_voiceOn;
    public Sprite sprite_voiceOff;
    
    public GameObject giftView;                       //礼物发送栏
    public GameObject watcherPoint;
    public GameObject btn_showChat;

    public GameObject alert_exit;
    public GameObject btn_eixtGame;
    public GameObject alert_surrender;
    public GameObject btn_surrenderGame;
    public GameObject btn_jumpGuid;

    public AlvaraAudioPlayer soundPlayer;
    public AudioClip sound_normalBtn;

    /*************************************************************************************/
    // Use this for initialization
    void Start () {
        
    }

    /// <summary>
    /// Each subclass decides what leaving the game does once the player confirms.
    /// </summary>
    public abstract void Btn_AlertExit_Sure_Click();

    /*************************Btn Click****************************/
    public void Btn_ExitGame_Click(){
        soundPlayer.playSound(sound_normalBtn);
        alert_exit.SetActive(true);
    }
    public void Btn_AlertExit_Cancel_Click(){
        soundPlayer.playSound(sound_normalBtn);
        alert_exit.SetActive(false);
    }

    public void Btn_SurrenderGame_Click() {
        soundPlayer.playSound(sound_normalBtn);
        alert_surrender.SetActive(true);
    }
    public void Btn_AlertSurrender_Cancel_Click(){
        soundPlayer.playSound(sound_normalBtn);
        alert_surrender.SetActive(false);
    }

    //确认认输  
    public void Btn_AlertSurrender_Sure_Click() {
        soundPlayer.playSound(sound_normalBtn);
        alert_surrender.SetActive(false);
        // The room message is JSON with code 126 and the player's user id as a string body, sent
        // through NetManager's room channel.
        Dictionary<string, object> map = new Dictionary<string, object>();
        map.Add("code", 126);
        map.Add("body", NetManager.Instance().userData.userid.ToString());
        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(map));
    }
}
