/*
 * Shows one seat's player and keeps a cached playerBean, so RefreshPlayerInfo touches only the
 * labels, images and flags whose values changed. Awake fills the cache through
 * CreateEmptyPlayerBean before any refresh can use it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class AlvaraBasePlayerControl : MonoBehaviour
{
    public GameObject flag_vip;

    public GameObject flag_offLine;

    public Text label_nickname;

    public Image image_headIcon;

    public Image image_skin;

    public GameObject flag_speaking;

    public GameObject flag_turn;

    [HideInInspector]
    public Action<int> callBack_ClickHead;

    [HideInInspector]
    public AlvaraBasePlayerBean playerBean;
    public abstract AlvaraBasePlayerBean CreateEmptyPlayerBean();

    public abstract void ResetPlayerControl();

    public abstract void RefreshPlayerActionTime(int second);

    public void RefreshPlayerInfo(AlvaraBasePlayerBean playerData)
    {
        // Both beans need a non-null nickname and iconUrl and a non-empty skinUrlList, since
        // Equals and [0] are called on them.
        if (!playerData.nickname.Equals(playerBean.nickname))
        {
            label_nickname.text = playerData.nickname;
        }
        playerBean.nickname = playerData.nickname;

        if (!playerData.iconUrl.Equals(playerBean.iconUrl))
        {
            // Skipping equal URLs avoids starting a new download on every refresh.
            image_headIcon.GetComponent<AsyncImageDownload>().SetAsyncImage(playerData.iconUrl, image_headIcon);
        }
        playerBean.iconUrl = playerData.iconUrl;

        if (playerData.isVip != playerBean.isVip)
        {
            flag_vip.SetActive(playerData.isVip);
        }
        playerBean.isVip = playerData.isVip;

        // Only the first skin URL is compared and displayed.
        if (!playerData.skinUrlList[0].Equals(playerBean.skinUrlList[0]))
        {
            image_skin.GetComponent<AsyncImageDownload>().SetAsyncImage(playerData.skinUrlList[0], image_skin);
        }
        playerBean.skinUrlList = playerData.skinUrlList;

        if (playerData.offLine != playerBean.offLine)
        {
            flag_offLine.SetActive(playerData.offLine);
        }
        flag_offLine.SetActive(playerData.offLine);
        playerBean.offLine = playerData.offLine;
    }

    public abstract void Btn_Head_Click();

    private void Awake()
    {
        playerBean = CreateEmptyPlayerBean();
    }
}
