/*
 * Handles the table's voice toggles, sends gifts and animates them between player head icons,
 * holds the board and seat state that other parts of GameControl share, and carries out a played
 * development card. ClickUseCard takes one card from the player's count, flips that card type's
 * used flag and then branches on the card type. Types 2 and 1 run robber placement and road
 * placement, and types 3 and 4 give resources. For the local seat in Single mode it opens
 * highlights or a chooser and leaves the rest to later clicks. For other seats in Single mode it
 * asks CatanAIControl for each decision and chains callbacks that destroy the card object and call
 * AIAction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace CatanIsland
{
    public partial class GameControl : AlvaraGameControl
    {
        /// <summary>
        /// Works only in Online mode, and a spectator (meSeat -1) gets a toast instead. The bool
        /// from SwitchMic picks the on or off sprite, which is loaded from a prefab's
        /// SpriteRenderer on every click.
        /// </summary>
        public void Btn_begSpeak_click()
        {
            if (GameSettingControl.Instance().mode != GameMode.Online)
                return;
            if (meSeat == -1)
            {
                ShowToast("你在旁观，不能发言");
                return;
            }
            if (GVoiceController.Instance().SwitchMic())
                btn_speak.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnMicOn").GetComponent<SpriteRenderer>().sprite;
             else
                btn_speak.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnMicOff").GetComponent<SpriteRenderer>().sprite;
        }

        /// <summary>
        /// Same sprite swap as the mic button, driven by SwitchSpeaker's result, but with no mode
        /// or spectator check.
        /// </summary>
        public void Btn_Listen_Click()
        {
            if (GVoiceController.Instance().SwitchSpeaker())
                btn_listen.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnSpeakerOn").GetComponent<SpriteRenderer>().sprite;
            else
                btn_listen.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnSpeakerOff").GetComponent<SpriteRenderer>().sprite;
        }

        /// <summary>
        /// Needs isOpenGame and Online mode. It opens the gift dialog for the clicked player, then
        /// moves the dialog's first child 646 units to the right and tweens it back to where it was
        /// over 0.2 seconds, so the panel slides in from the right.
        /// </summary>
        private void ClickPlayer(CatanPlayerControl playerScript)
        {
            if (NetManager.Instance().systemConfigData.isOpenGame == false)
                return;
            if (GameSettingControl.Instance().mode != GameMode.Online)
                return;

            GiftDlg giftDlgScript = view_sendGift.GetComponent<GiftDlg>();
            if (giftDlgScript != null)
            {
                giftDlgScript.ShowDialogGift(playerScript.playerId);
            }

            Transform giftPosition = view_sendGift.transform.GetChild(0);
            Vector3 dlgPosition = giftPosition.transform.localPosition;
            Vector3 finalPostion = dlgPosition;

            dlgPosition.x += 646;

            giftPosition.transform.localPosition = dlgPosition;
            giftPosition.transform.DOLocalMove(finalPostion, 0.2F);
        }

        /// <summary>
        /// Returns the world position of the head icon of the first player with a matching
        /// playerId. Vector3.zero means no match, and both gift methods test for it.
        /// </summary>
        private Vector3 GetAimPisitionFromUserId(int userId)
        {
            if (playerControls != null)
            {
                foreach (var itemData in playerControls)
                {
                    if (itemData.playerId == userId)
                    {
                        return itemData.headIconImage.transform.position;//将坐标设置为人物头像的坐标
                    }
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Plays the send animation only while the gift dialog is open and the target's head icon
        /// is found.
        /// </summary>
        public void PlaySendGift(ReceiveGiftData receiveGiftData)
        {
            if (view_sendGift.activeInHierarchy)
            {
                GiftDlg giftDlgScript = view_sendGift.GetComponent<GiftDlg>();
                if (giftDlgScript != null)
                {
                    Vector3 giftAimPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
                    if (giftAimPosition != Vector3.zero)
                    {
                        giftDlgScript.StartCatanSendGiftAnim(giftAimPosition, receiveGiftData.giftid);
                    }
                }
            }
        }
        /// <summary>
        /// When both heads are found, the gift flies from the sender's head to the target's. When
        /// only the target is found, it starts from watchPosition instead. When the target is
        /// missing, nothing plays.
        /// </summary>
        public void PlayCatanGiftAnim(ReceiveGiftData receiveGiftData)
        {
            Vector3 giftStartPosition = GetAimPisitionFromUserId(receiveGiftData.userid);
            Vector3 giftAimPosition = GetAimPisitionFromUserId(receiveGiftData.targetuserid);
            if (giftStartPosition != Vector3.zero && giftAimPosition != Vector3.zero)//没有获取图位置时，不播送礼物动画
            {
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(giftStartPosition, giftAimPosition, receiveGiftData.giftid);//播送同桌礼物动画，从送礼物者头像播出，到获取礼物者头像结束
            }

            if(giftStartPosition == Vector3.zero && giftAimPosition != Vector3.zero)
            {
                GiftAnimUtil.Instance().PlayReceiveGiftAnim(watchPosition.transform.position, giftAimPosition, receiveGiftData.giftid);
            }
        }

        public void OnClick_Chat()
        {
            CommonFunc.ShowChatDlg(CommonFunc.GetChatParentPathInScene());//显示聊天视图
        }

        /// <summary>
        /// Pices and Nums hold transforms that this part never reads. playerControls is indexed by
        /// seat number in ClickUseCard and PrepareView.
        /// </summary>
        [HideInInspector]
        public List<Transform> Pices = new List<Transform>();
        [HideInInspector]
        public List<Transform> Nums = new List<Transform>();
        [HideInInspector]
        public List<CatanPlayerControl> playerControls = new List<CatanPlayerControl>();
        [HideInInspector]
        public List<PiceCoontrol> piceCoontrols = new List<PiceCoontrol>();
        [HideInInspector]
        public List<BuildControl> buildControls = new List<BuildControl>();
        [HideInInspector]
        public List<RoadControl> roadControls = new List<RoadControl>();

        /// <summary>
        /// -1 means the local user holds no seat (spectator), which blocks voice and is checked
        /// against turnSeat to choose local or AI handling.
        /// </summary>
        [HideInInspector]
        public int meSeat = -1;
        [HideInInspector]
        public int turnSeat = -1;

        int roadLongestSeat = -1;

        [HideInInspector]
        public int RobberPosition = -1;

        /// <summary>
        /// Seat that holds the rider flag and its 2 points, or -1 while nobody holds it.
        /// </summary>
        int riderSeat = -1;
        int stepCount = 1;

        /// <summary>
        /// usingCard is kept in a field so the async callbacks below can destroy it when the card's
        /// effect finishes. callBack runs synchronously after the count and flag update and before
        /// the card effect starts.
        /// </summary>
        public void ClickUseCard(GameObject usingCard_, int playerSeat, int cardType,Action callBack = null)
        {
            usingCard = usingCard_;

            audioPlayer.playSound(sound_useCards);

            CatanPlayerControl playerControl = playerControls[playerSeat];
            playerControl.ReduceCardNum(cardType);
            // Toggles between 0 and 1 each time the type is played, so 0 becomes 1 and 1 becomes
            // 0.
            playerControl.useCardTypes[cardType - 1] = (playerControl.useCardTypes[cardType - 1] + 1) % 2;

            if (callBack != null)
                callBack();

            switch (cardType)
            {
                // Type 2 adds one to riderNum. From 3 riders on, the flag can move to this seat.
                case 2:
                    audioPlayer.playSound(sound_useRidderCard);
                    playerControl.ChangeCardStatus(false);
                    playerControl.riderNum++;
                    RefreshPlayerInfo(playerSeat);

                    // The flag moves only when the holder is not already this seat and either
                    // nobody holds it or this seat has strictly more riders. For example, with the
                    // holder on 3, reaching 3 keeps the flag where it is, while reaching 4 takes 2
                    // points from the holder and gives 2 to this seat.
                    if (playerControl.riderNum > 2 && playerSeat != riderSeat)
                    {
                        if (riderSeat == -1 || playerControls[playerSeat].riderNum > playerControls[riderSeat].riderNum)
                        {
                            if (riderSeat != -1)
                            {
                                PlayerAddScore(riderSeat, -2);//如果已颁发拿骑士令牌后，发生其他玩家有更多的骑士牌，则收回骑士令牌
                            }

                            riderSeat = playerSeat;
                            // After the flag animation, the points are added and game over is
                            // checked first, so a winning play stops there. Otherwise the same
                            // robber step as the non-transfer path runs inside this callback.
                            PlayerOwnRiderFlag(playerSeat,()=> 
                            {
                                PlayerAddScore(riderSeat, 2);
                                if (JudgeGameOver(playerControl))
                                {
                                    return;
                                }

                                if (turnSeat == meSeat)
                                {
                                    if (GameSettingControl.Instance().mode == GameMode.Single)
                                    {
                                        HighlightCanRobePices(true);
                                        ShowToastInfo("请点击放置强盗");
                                    }
                                }
                                else
                                {
                                    if (GameSettingControl.Instance().mode == GameMode.Single)
                                    {
                                        int robePosition = CatanAIControl.Instance().ComputePlaceTheRobe(this, turnSeat);
                                        PutRobber(robePosition, true, () =>
                                        {
                                            //下一步，判断选择那个玩家的资源
                                            int robeSeat = CatanAIControl.Instance().ComputeRobePlayer(this, robePosition, playerSeat);//返回抢劫玩家的序号
                                            if (robeSeat == -1)//没有可抢玩家时，结束发展卡的使用
                                            {
                                                if (usingCard != null)
                                                {
                                                    Destroy(usingCard);
                                                }
                                                AIAction();
                                                return;
                                            }
                                            CatanPlayerControl robePlayer = playerControls[robeSeat];
                                            int robeResource = ComputeRobeResource(robePlayer);//抢劫到的资源

                                            if (robeSeat == meSeat)
                                            {
                                                ShowToast("你被抢劫了!");
                                            }

                                            GetResourceFromPlayer(playerSeat, robeSeat, robeResource, 0, () =>
                                            {
                                                if (usingCard != null)
                                                {
                                                    Destroy(usingCard);
                                                }
                                                AIAction();
                                            });
                                        });
                                    }
                                }
                            });
                            // This break keeps the robber step below from running a second time
                            // when the flag moved.
                            break;
                        }
                    }

                    // Path with no flag change. The local player in Single mode must click a
                    // highlighted tile to place the robber.
                    if (turnSeat == meSeat)
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            HighlightCanRobePices(true);
                            ShowToastInfo("请放置强盗");
                        }
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            // AI chooses a tile, and once the robber is down it chooses a seat to
                            // rob. If no seat can be robbed (-1), the card ends at once. Otherwise
                            // a resource from that player moves to playerSeat, and then the card
                            // is destroyed and the AI continues.
                            int robePosition = CatanAIControl.Instance().ComputePlaceTheRobe(this, turnSeat);
                            PutRobber(robePosition, true, () =>
                            {
                                //下一步，判断选择那个玩家的资源
                                int robeSeat = CatanAIControl.Instance().ComputeRobePlayer(this, robePosition, playerSeat);//返回抢劫玩家的序号
                                if (robeSeat == -1)//没有可抢玩家时，结束发展卡的使用
                                {
                                    if (usingCard != null)
                                    {
                                        Destroy(usingCard);
                                    }
                                    AIAction();
                                    return;
                                }
                                CatanPlayerControl robePlayer = playerControls[robeSeat];
                                int robeResource = ComputeRobeResource(robePlayer);//抢劫到的资源

                                if (robeSeat == meSeat)
                                {
                                    ShowToast("你被抢劫了!");
                                }

                                GetResourceFromPlayer(playerSeat, robeSeat, robeResource, 0, () =>
                                {
                                    if (usingCard != null)
                                    {
                                        Destroy(usingCard);
                                    }
                                    AIAction();
                                });
                            });
                        }
                    }
                    break;
                // Type 1 puts the game into RoadCard state. The local player gets highlights only
                // if some road is buildable and fewer than 15 roads are built. Otherwise the card
                // is cancelled and actionState, roadCardNum and the action state are reset.
                case 1:
                    audioPlayer.playSound(sound_useRoadCard);
                    playerControl.ChangeCardStatus(false);
                    //玩家方
                    actionState = PlayerActionState.RoadCard;

                    if (turnSeat == meSeat)
                    {
                        bool bCanRoad = false;

                        foreach (var road in roadControls)
                        {
                            if (JudgeCanRoad(playerSeat, road))
                            {
                                bCanRoad = true;
                                break;
                            }
                        }
                        //先判断是否后能修路
                        if (bCanRoad == true && playerControl.RoadedNum < 15)
                        {
                            if (GameSettingControl.Instance().mode == GameMode.Single)
                                HighlightCanRoadLocations(true);
                        }
                        else
                        {
                            if (usingCard != null)
                            {
                                Destroy(usingCard);
                            }
                            actionState = PlayerActionState.Idle;
                            roadCardNum = 0;
                            if (GameSettingControl.Instance().mode != GameMode.History)
                            {
                                if (turnSeat == meSeat)
                                {
                                    ToActionState();
                                }
                            }
                        }
                    }
                    else
                    {
                        //AI方
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            // AI builds up to two roads. The position is computed again after the
                            // first road because the board has changed, and the second road is
                            // placed with a 0.5 second delay. If either step finds no spot (-1) or
                            // reaches the 15-road cap, the card ends early with Idle state.
                            int roadPosition = CatanAIControl.Instance().ComputRoadPosition(this, turnSeat);//AI计算路径，返回道路的下标
                            if (roadPosition != -1 && playerControl.RoadedNum < 15)
                            {
                                CreateRoad(turnSeat, roadPosition, 0, (isUseCardEnd) =>
                                {
                                    roadPosition = CatanAIControl.Instance().ComputRoadPosition(this, turnSeat);//AI再次计算路径，返回道路的下标
                                    if (roadPosition != -1 && playerControl.RoadedNum < 15)
                                    {
                                        CreateRoad(turnSeat, roadPosition, 0.5F, (isUseCardEnd2) =>
                                        {
                                            if (usingCard != null)
                                            {
                                                Destroy(usingCard);
                                            }
                                            actionState = PlayerActionState.Idle;
                                            AIAction();
                                        });
                                    }
                                    else
                                    {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                        actionState = PlayerActionState.Idle;
                                        roadCardNum = 0;
                                        AIAction();
                                    }
                                });
                            }
                            else
                            {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                                actionState = PlayerActionState.Idle;
                                AIAction();
                            }
                        }
                        else
                        {
                            // A non-local seat outside Single mode only gets its card object
                            // destroyed, and only when no road is possible or 15 roads are built.
                            if (CatanAIControl.Instance().ComputRoadPosition(this, turnSeat) == -1 || playerControl.RoadedNum == 15)
                            {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                            }
                        }
                    }

                    break;
                // Type 3 lets the local player choose two resources through the chooser (type 3,
                // max 2). An AI seat receives two computed resources from screen point (0,0,0) of
                // the world.
                case 3:

                    playerControl.ChangeCardStatus(false);

                    //计算玩家获得的资源
                    if (turnSeat == meSeat)
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            chooseResourceControl.gameObject.SetActive(true);
                            chooseResourceControl.chooseType = 3;//选择两种资源
                            chooseResourceControl.chooseMax = 2;//选择两种资源
                            chooseResourceControl.PrepareView();
                        }
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            //从系统获得资源
                            SendResourceToPlayer(playerSeat, CatanAIControl.Instance().ComputFSResource(this, playerSeat), MainCamera.WorldToScreenPoint(Vector3.zero), 0, null);
                            // The second grant is delayed 0.1 seconds and carries the finishing
                            // callback, so the card ends after both grants are under way.
                            SendResourceToPlayer(playerSeat, CatanAIControl.Instance().ComputFSResource(this, playerSeat), MainCamera.WorldToScreenPoint(Vector3.zero), 0.1F, () =>
                            {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                                AIAction();
                            });

                        }
                    }
                    break;

                // Type 4 opens the chooser for a single resource (type 2, max 1). An AI seat gets
                // the resource from ComputeLDResource passed to PlayerLDResources, which then ends
                // the card.
                case 4:
                    audioPlayer.playSound(sound_useLDCard);
                    playerControl.ChangeCardStatus(false);
                    //计算玩家能获得的资源
                    if (turnSeat == meSeat)
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            chooseResourceControl.gameObject.SetActive(true);
                            chooseResourceControl.chooseType = 2;//选择一种资源
                            chooseResourceControl.chooseMax = 1;
                            chooseResourceControl.PrepareView();
                        }
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Single)
                        {
                            PlayerLDResources(playerSeat, CatanAIControl.Instance().ComputeLDResource(this, playerSeat),()=>
                            {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                                AIAction();
                            });
                        }
                    }
                    break;
            }
        }
    }
}
