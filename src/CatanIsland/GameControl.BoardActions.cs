/*
 * Carries out board actions for the game: placing and upgrading buildings, rolling dice, paying
 * out dice income, trading with the bank, moving the robber, taking resources from other players
 * and buying cards. Each method changes the player counters on playerControls, buildControls,
 * piceCoontrols or the deck first, then plays DOTween animations of resource or card icons flying
 * between player flags, board positions and buttons on layer_adder. The callback runs only at the
 * end of the chain, after the last icon lands or a model has scaled in. Callers therefore need to
 * wait for that callback before starting the next action, because the counts are already updated
 * while the visuals are still playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppsFlyerSDK;
using DG.Tweening;
using LitJson;
using QFramework;
using UnityEngine;
using CatanIsland;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace CatanIsland
{
    public partial class GameControl:AlvaraGameControl
    {
        /// <summary>
        /// Places a level-1 building. Level, owner and count change at once, but the model and the
        /// point appear only after delayTime and the animations. In normal play (state 2) one each
        /// of types 1 to 4 is paid first; the opening placements are free.
        /// </summary>
        private void CreateBuild(int playerSeat, int bcPosition,float delayTime,Action callBack)
        {
            // bcPosition indexes buildControls and playerSeat indexes playerControls; both must be
            // in range or the lookup throws before any state changes.
            var buildControl = buildControls[bcPosition];
            var playerControl = playerControls[playerSeat];

            // Level, owner and count are set before any delay, so code that runs during the
            // animation already sees the site as taken.
            buildControl.level = 1;
            buildControl.playerSeat = playerSeat;
            playerControl.Builded1Num++;

            // Only the local player's label and button are updated. The label shows 5 minus the
            // number built, so after a third building it reads 2.
            if (playerSeat == meSeat)
            {
                text_build1Num.text = (5 - playerControl.Builded1Num).ToString();
                // The button is disabled once the count exceeds 4, which means on the fifth
                // level-1 building.
                if (playerControl.Builded1Num > 4)
                {
                    Btn_build.interactable = false;
                }
            }

            // The site index is found again with IndexOf on the same list rather than taken from
            // bcPosition.
            JudgePlayerReachPort(playerControl,buildControls.IndexOf(buildControl));
 
            DOTween.Sequence()
                .AppendInterval(delayTime)
                .onComplete = () =>
            {
                // Four icons of types 1 to 4 (wood, brick, sheep, rice, as SendResourceToBuild
                // maps them) leave 0.1 s apart. Each one subtracts its resource as soon as it is
                // sent, not when it lands.
                if (gameInitState == 2)
                {
                    audioPlayer.playSound(sound_sendResources);
                    SendResourceToBuild(playerSeat, 1, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0);
                    SendResourceToBuild(playerSeat, 2, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.1f);
                    SendResourceToBuild(playerSeat, 3, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.2f);
                    // Only this last icon, sent after 0.3 s with a 1 s flight, carries the
                    // continuation, so the flash and the model follow its arrival.
                    SendResourceToBuild(playerSeat, 4, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.3f,
                        () =>
                        {
                            audioPlayer.playSound(sound_createBuild);
                            FlashAtPositioin(buildControl.transform.position);
                            DOTween.Sequence()
                                .AppendInterval(0.5f)
                                .onComplete = () =>
                            {
                                // The model prefab is picked by seat and parented to the site with
                                // local values kept. It starts at zero scale and grows to 1 over
                                // 0.5 s.
                                var build = Instantiate(Prefabs_Build1[playerSeat]);
                                build.transform.SetParent(buildControl.transform, false);
                                build.transform.localScale = new Vector3(0, 0, 0);

                                build.transform.DOScale(1, 0.5f)
                                    .onComplete = () =>
                                {
                                    // Road lengths and the longest-road holder are recomputed
                                    // before the point is added, and the score and game-over check
                                    // run inside that recompute's callback.
                                    RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(false,()=>
                                    {
                                        PlayerAddScore(playerSeat, 1);
                                        // When JudgeGameOver returns true the chain stops here and
                                        // callBack is never called.
                                        if (JudgeGameOver(playerControl)) return;
                                        if (callBack != null) callBack();
                                    });
                                };
                            };
                        });
                }
                else
                {
                    // Opening placements have no payment icons and no road recompute. Only the
                    // flash, a 0.5 s pause, the model pop-in and the score remain.
                    audioPlayer.playSound(sound_createBuild);
                    FlashAtPositioin(buildControl.transform.position);
                    DOTween.Sequence()
                        .AppendInterval(0.5f)
                        .onComplete = () =>
                    {
                        var build = Instantiate(Prefabs_Build1[playerSeat]);
                        build.transform.SetParent(buildControl.transform, false);
                        build.transform.localScale = new Vector3(0, 0, 0);
                            build.transform.DOScale(1, 0.5f)
                                .onComplete = () =>
                            {
                                PlayerAddScore(playerSeat, 1);
                                if (JudgeGameOver(playerControl)) return;
                                if (callBack != null) callBack();
                                
                            };
                    };
                }
            };
        }

        /// <summary>
        /// Upgrades a level-1 site to level 2. One building moves from the Builded1 count to the
        /// Builded2 count at once, then two type-4 and three type-5 icons fly to the site, the
        /// level-1 model is swapped for the level-2 model, and one more point is added.
        /// </summary>
        private void LevelUpBuild(int playerSeat, int bcPosition,float delayTime,Action callBack)
        {
            var buildControl = buildControls[bcPosition];
            buildControl.level = 2;

            var playerControl = playerControls[playerSeat];
            playerControl.Builded2Num++;
            playerControl.Builded1Num--;

            // The labels here are gated on turnSeat, not on playerSeat as in CreateBuild.
            if (turnSeat == meSeat)
            {
                // Upgrading frees a level-1 slot, so its label rises and the build button is
                // re-enabled while fewer than 5 are standing.
                text_build1Num.text = (5 - playerControl.Builded1Num).ToString();
                if (playerControl.Builded1Num < 5)
                {
                    Btn_build.interactable = true;
                }

                // Level-2 buildings are capped at 4. The label shows 4 minus the count, and the
                // button is disabled when the fourth upgrade is made.
                text_build2Num.text = (4 - playerControl.Builded2Num).ToString();
                if (playerControl.Builded2Num > 3)
                {
                    Btn_levelUpBuild.interactable = false;
                }
            }
            
            DOTween.Sequence()
                .AppendInterval(delayTime)
                .onComplete = () =>
            {
                audioPlayer.playSound(sound_sendResources);
                // Five icons are staggered 0.1 s apart; the last leaves at 0.4 s and carries the
                // rest of the chain.
                SendResourceToBuild(playerSeat, 4, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0);
                SendResourceToBuild(playerSeat, 4, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.1f);
                SendResourceToBuild(playerSeat, 5, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.2f);
                SendResourceToBuild(playerSeat, 5, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.3f);
                SendResourceToBuild(playerSeat, 5, Camera.main.WorldToScreenPoint(buildControl.transform.position), 0.4f,
                    () =>
                    {
                        audioPlayer.playSound(sound_levelUp);
                        FlashAtPositioin(buildControl.transform.position);
                        DOTween.Sequence()
                            .AppendInterval(0.5f)
                            .onComplete = () =>
                        {
                            // The level-1 model is expected to be child 0 of the site. It is
                            // destroyed before the level-2 model is added, so child 0 then becomes
                            // the new model.
                            Destroy(buildControl.transform.GetChild(0).gameObject);

                            var build2 = Instantiate(Prefabs_Build2[playerSeat]);
                            build2.transform.SetParent(buildControl.transform, false);
                            build2.transform.localScale = new Vector3(0, 0, 0);

                            build2.transform.DOScale(1, 0.5f)
                                .onComplete = () =>
                            {
                                // Only one point is added because the level-1 building already
                                // scored its own point.
                                PlayerAddScore(playerSeat, 1);
                                if (JudgeGameOver(playerControl)) return;
                                if (callBack != null) callBack();
                            };
                        };
                    });
            };
        }
        /// <summary>
        /// Spends one resource and animates it leaving the player. The counter drops and the panel
        /// refreshes immediately; the icon then flies from the player's flag to toPosition.
        /// resourceType runs 1 to 5 and picks prefab resourceType-1.
        /// </summary>
        private void SendResourceToBuild(int playerSeat,int resourceType,Vector3 toPosition, float delayTime,Action callback = null)
        {
            var playerControl = playerControls[playerSeat];

            switch (resourceType)
            {
                case 1:playerControl.wood--;break;
                case 2:playerControl.brick--;break;
                case 3:playerControl.sheep--;break;
                case 4:playerControl.rice--;break;
                case 5:playerControl.stone--;break;
            }
            RefreshPlayerInfo(playerSeat);
            // Action highlights are recomputed after each payment, except in History mode, so
            // buttons reflect the lowered counts while the icons are still in flight.
            if (GameSettingControl.Instance().mode!=GameMode.History)
            {
                if (turnSeat == meSeat) HighLightEnableActions();
            }
            
            var goods = Instantiate(Prefabs_UIResource[resourceType-1]);
            goods.transform.SetParent(layer_adder.transform,false);
            goods.transform.position = playerControl.flag.position;

            // Timeline: wait delayTime, then a 1 s move while shrinking to half size. The icon is
            // destroyed before callback runs.
            DOTween.Sequence()
            .AppendInterval(delayTime)
            .Append(goods.transform.DOMove(toPosition, 1))
            .Join(goods.transform.DOScale(0.5f, 1))
            .onComplete = () =>
            {
                Destroy(goods);
                if (callback != null) callback();
            };

        }
        /// <summary>
        /// Resets both dice to half scale at x = -1.5 and x = 1.5, shows them and starts them
        /// rocking. isDicing stays true until ShowPlayerDiceNum clears it.
        /// </summary>
        private void ShowPlayerDicing(int playerSeat, float delayTime,Action callback)
        {
            audioPlayer.playSound(sound_dicing);
            isDicing = true;

            dice1.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
            dice2.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
            dice1.transform.position = new Vector3(-1.5f,0,0);
            dice2.transform.position = new Vector3(1.5f,0,0);
            dice1.gameObject.SetActive(true);
            dice2.gameObject.SetActive(true);

            dice1.StartRock();
            dice2.StartRock();

            // The callback is scheduled only for a positive delayTime. With zero or less, no timer
            // is set and callback is not called here.
            if (delayTime > 0)
            {
                DOTween.Sequence()
                    .AppendInterval(delayTime)
                    .onComplete = () =>
                {
                    if (callback != null) callback();
                };
            }
        }

        /// <summary>
        /// Stops the dice on the two given faces and sends them to the rolling player's dice slots.
        /// nums must hold at least two values.
        /// </summary>
        private void ShowPlayerDiceNum(int playerSeat,List<int> nums,Action callback)
        {
            isDicing = false;
            dice1.Stop(nums[0]);
            dice2.Stop(nums[1]);

            // The player's dice anchors are screen positions, so they are converted to world
            // points. z is forced to 0 to keep the dice on the board plane.
            var dice1Pos = MainCamera.ScreenToWorldPoint(playerControls[playerSeat].dice1.position);
            dice1Pos.z = 0;
            var dice2Pos = MainCamera.ScreenToWorldPoint(playerControls[playerSeat].dice2.position);
            dice2Pos.z = 0;

            DOTween.Sequence()
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    // A total of 7 (for example 3 and 4) shows the robber toast, and HideRobeToast
                    // is invoked by name after 2 s. The dice still fly home afterwards.
                    if (nums[0] + nums[1] == 7)
                    {
                        audioPlayer.playSound(sound_rob);
                        RobToast.SetActive(true);
                        Invoke("HideRobeToast",2);
                    }

                })
                .Append(dice1.transform.DOMove(dice1Pos,0.5f))
                .Join(dice2.transform.DOMove(dice2Pos,0.5f))
                .Join(dice1.transform.DOScale(new Vector3(0.1f,0.1f,0.1f),0.5f))
                .Join(dice2.transform.DOScale(new Vector3(0.1f,0.1f,0.1f),0.5f))
                .AppendInterval(0.5f)
                .onComplete = () =>
            {
                // Total duration is about 1.5 s: a 0.5 s pause, a 0.5 s move-and-shrink to 0.1
                // scale, then another 0.5 s pause.
                if (callback != null) callback();
            };

        }

        /// <summary>
        /// Handles dice income. goodsNum collects every tile whose number matches, including the
        /// robber's tile, so all of them pulse. goodsSend keeps only matching tiles that are not
        /// under the robber and have at least one owned site.
        /// </summary>
        private void SendResourcesAfterDice(int num,Action callBack)
        {
            var goodsNum = new List<PiceCoontrol>();
            var goodsSend = new List<PiceCoontrol>();
            for (int i = 0; i < piceCoontrols.Count; i++)
            {
                var pc = piceCoontrols[i];
                if (pc.num == num)
                {
                    goodsNum.Add(pc);
                    // RobberPosition is stored as an index into piceCoontrols, so it is compared
                    // with the loop index, not with the tile object.
                    if (i != RobberPosition)
                    {
                        foreach (var bc in pc.buildControls)
                        {
                            if (bc.playerSeat != -1)
                            {
                                goodsSend.Add(pc);
                                // The break makes sure a tile is added to goodsSend only once,
                                // however many of its sites are owned.
                                break;
                            }
                        }
                    }
                }
            }

            var seq = DOTween.Sequence();
            for (int i =0 ;i < goodsNum.Count;i++)
            {
                var pc = goodsNum[i];

                // The first tween is appended as a new step and the rest are joined to it. This
                // makes all matching tiles shrink to 0.8 together in 0.25 s; the second loop grows
                // them back to 1 together.
                if (i == 0)
                {
                    seq.Append(pc.transform.DOScale(0.8f,0.25f));
                }
                else
                {
                    seq.Join(pc.transform.DOScale(0.8f,0.25f));
                }
            }

            for(int i =0 ;i <goodsNum.Count;i++)
            {
                var pc = goodsNum[i];

                if (i==0)
                {
                    seq.Append(pc.transform.DOScale(1,0.25f));
                }
                else
                {
                    seq.Join(pc.transform.DOScale(1,0.25f));
                }
            } 
            seq.onComplete = () =>
            {
                // When no tile pays out, callBack runs right after the pulse and no sound plays.
                if (goodsSend.Count == 0 )
                {
                    callBack?.Invoke();
                    return;
                }

                audioPlayer.playSound(sound_sendResources);
                for (int i =0 ;i < goodsSend.Count;i++)
                {
                    var pc = goodsSend[i];
                    
                    
                    var needSendBcs = new List<BuildControl>();
                    foreach(var bc in pc.buildControls)
                    {
                        if (bc.playerSeat!=-1)
                        {
                            needSendBcs.Add(bc);
                        }
                    }


                    // Each owned site sends one icon per building level, so a tile with one
                    // level-1 and one level-2 site sends 3 resources. Each icon adds to its
                    // owner's count when it is sent.
                    for (int j= 0;j<needSendBcs.Count;j++)
                    {
                        var bc = needSendBcs[j];
                        for (int k = 0; k < bc.level; k++)
                        {
                            var pos = MainCamera.WorldToScreenPoint(bc.transform.position);
                            // callBack is attached only to the icon created last: last paying
                            // tile, its last owned site, top level. Delays depend only on k, so
                            // icons from different sites start together.
                            if (i == goodsSend.Count - 1 && j == needSendBcs.Count - 1 && k == bc.level - 1)
                            {
                                SendResourceToPlayer(bc.playerSeat,
                                    pc.resourceType, pos, k * 0.1f, () =>
                                    {
                                        if (callBack != null) callBack();
                                    });
                            }
                            else
                            {
                                SendResourceToPlayer(bc.playerSeat,
                                 pc.resourceType, pos, k * 0.1f);
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Grants one resource. The counter rises immediately, but the panel is refreshed only when
        /// the icon lands, so the shown value catches up on arrival.
        /// </summary>
        private void SendResourceToPlayer(int playerSeat,int resourceType,Vector3 fromPosition,float delayTime,Action callback = null)
        {
            var playerControl = playerControls[playerSeat];

            switch (resourceType)
            {
                case 1:playerControl.wood++;break;
                case 2:playerControl.brick++;break;
                case 3:playerControl.sheep++;break;
                case 4:playerControl.rice++;break;
                case 5:playerControl.stone++;break;
            }

            var goods = Instantiate(Prefabs_UIResource[resourceType-1]);
            goods.transform.SetParent(layer_adder.transform,false);
            goods.transform.position = fromPosition;
            goods.transform.localScale = Vector3.zero;

            // The icon grows from zero to 1.5 in 0.5 s, then takes a 1 s flight to the flag while
            // shrinking to 0.5.
            DOTween.Sequence()
                .AppendInterval(delayTime)
                .Append(goods.transform.DOScale(1.5f, 0.5f))
                .Append(goods.transform.DOMove(playerControl.flag.position, 1))
                .Join(goods.transform.DOScale(0.5f, 1))
                .onComplete = () =>
                {
                    Destroy(goods);
                    RefreshPlayerInfo(playerSeat);
                    if (callback != null) callback();
                };
        }

        /// <summary>
        /// Bank trade: every paid resource flies to the bank button, 0.1 s apart, and only the last
        /// one triggers the bought resource flying back. For example, paying [1,1,1,1] sends four
        /// wood out, then one buyResource in. With an empty payResources list nothing is sent and
        /// callBack is not called.
        /// </summary>
        private void PlayerBuyResource(int playerSeat,int buyResource,List<int> payResources, Action callBack)
        {
            audioPlayer.playSound(sound_sendResources);
            for(int i= 0;i<payResources.Count;i++)
            {
                var payResource = payResources[i];
                if (i == payResources.Count -1)
                {
                    SendResourceToBuild(playerSeat, payResource, Btn_Bank.transform.position, i * 0.1f, () =>
                    {
                        audioPlayer.playSound(sound_getResources);
                        SendResourceToPlayer(playerSeat, buyResource, Btn_Bank.transform.position, 0, () =>
                        {
                            if (callBack != null) callBack();
                        });
                    });
                }
                else
                {
                    SendResourceToBuild(playerSeat, payResource, Btn_Bank.transform.position, i * 0.1f);
                }
            }
        }
        /// <summary>
        /// Moves the robber onto tile pcPosition and records it in RobberPosition. It keeps the
        /// robber's own z and takes x and y from the tile.
        /// </summary>
        private void PutRobber(int pcPosition, bool animated ,Action callBack)
        {
            HighlightCanRobePices(false);
            RobberPosition = pcPosition;
            var pc = piceCoontrols[pcPosition];
            var tarPos = Robber.transform.localPosition;
            tarPos.x = pc.transform.localPosition.x;
            tarPos.y = pc.transform.localPosition.y;
            if (animated)
            {
                // The jump is one hop of height 1 over 1 s; the sound, flash and callBack follow
                // the landing.
                Robber.transform.DOLocalJump(tarPos, 1, 1, 1)
                    .onComplete = () =>
                {
                    audioPlayer.playSound(sound_putRobor);
                    FlashAtPositioin(Robber.transform.position);
                    if (callBack != null) callBack();
                };
            }
            else
            {
                // Without animation the robber is placed at once, and callBack is not called on
                // this path.
                Robber.transform.localPosition = tarPos;
            }
        }
        /// <summary>
        /// Takes every unit of one resource type from every other player holding at least one.
        /// Seats are collected first, then each is drained through GetResourcesFromPlayer. Only the
        /// last seat's transfer carries callBack; with no holders it runs at once.
        /// </summary>
        private void PlayerLDResources(int playerSeat,int resourceType,Action callBack)
        {
            var pcs = new List<int>();
            for (int i = 0; i < playerControls.Count; i++)
            {
                if (i != playerSeat)
                {
                    var pc = playerControls[i];
                    var num = 0;
                    switch (resourceType)
                    {
                        case 1:num = pc.wood;break;
                        case 2:num = pc.brick;break;
                        case 3:num = pc.sheep;break;
                        case 4:num = pc.rice;break;
                        case 5:num = pc.stone;break;
                    }
                    if (num > 0)
                    {
                        pcs.Add(i);
                    }
                }
            }
            if (pcs.Count > 0)
            {
                for (int i = 0; i < pcs.Count; i++)
                {
                    if (i == pcs.Count-1)
                    {
                        GetResourcesFromPlayer(playerSeat, pcs[i], resourceType, () =>
                        {
                             if (callBack != null) callBack();
                        });
                    }
                    else
                    {
                        GetResourcesFromPlayer(playerSeat, pcs[i], resourceType);
                    }
                }
            }
            else
            {
                callBack?.Invoke();
            }
           
        }

        /// <summary>
        /// Moves all of robedPlayerSeat's units of one type to playerSeat as separate single-unit
        /// flights 0.1 s apart. num is read once up front, so the decrements made by each transfer
        /// do not shorten the loop. For example, 3 sheep leave at 0, 0.1 and 0.2 s, and callBack
        /// rides on the third.
        /// </summary>
        private void GetResourcesFromPlayer(int playerSeat,int robedPlayerSeat, int resourceType,Action callBack = null)
        {
            var robedPlayerControl = playerControls[robedPlayerSeat];
            var num = 0;
            switch (resourceType)
            {
                case 1:num = robedPlayerControl.wood;break;
                case 2:num = robedPlayerControl.brick;break;
                case 3:num = robedPlayerControl.sheep;break;
                case 4:num = robedPlayerControl.rice;break;
                case 5:num = robedPlayerControl.stone;break;
            }
            if (num > 0)
            {
                for(int i = 0;i<num;i++)
                {
                    if (i == num-1)
                    {
                        GetResourceFromPlayer(playerSeat,robedPlayerSeat,resourceType,i*0.1f, () =>
                        {
                            if (callBack != null) callBack();
                        });
                    }
                    else
                    {
                        GetResourceFromPlayer(playerSeat,robedPlayerSeat,resourceType, i*0.1f);
                    }
                }
            }
            else
            {
                // A player holding none of the type gives nothing, and callBack runs immediately.
                if (callBack != null) callBack();
            }
        }
        /// <summary>
        /// Transfers one unit. The victim's count and panel drop at once, while the receiver's
        /// count rises at once but its panel refreshes only on landing.
        /// </summary>
        private void GetResourceFromPlayer(int playerSeat,int robedPlayerSeat, int resourceType,float delayTime,Action callback = null)
        {
            var playerControl = playerControls[playerSeat];
            var robedPlayerControl = playerControls[robedPlayerSeat];
            switch (resourceType)
            {
                case 1:
                    robedPlayerControl.wood--;
                    break;
                case 2:
                    robedPlayerControl.brick--;
                    break;
                case 3:
                    robedPlayerControl.sheep--;
                    break;
                case 4:
                    robedPlayerControl.rice--;
                    break;
                case 5:
                    robedPlayerControl.stone--;
                    break;
            }
            RefreshPlayerInfo(robedPlayerSeat);

            switch (resourceType)
            {
                case 1:
                    playerControl.wood++;
                    break;
                case 2:
                    playerControl.brick++;
                    break;
                case 3:
                    playerControl.sheep++;
                    break;
                case 4:
                    playerControl.rice++;
                    break;
                case 5:
                    playerControl.stone++;
                    break;
            }

            var goods = Instantiate(Prefabs_UIResource[resourceType-1]);
            goods.transform.SetParent(layer_adder.transform,false);
            goods.transform.position = robedPlayerControl.flag.position;
            goods.transform.localScale = new Vector3(0.5f,0.5f,1);
            // Two 0.5 s legs: the icon grows to 1.5 while moving to the midpoint of the two flags
            // shifted 200 units right, then shrinks to 0.5 on its way to the receiver's flag. This
            // gives the flight a sideways arc.
            DOTween.Sequence()
                .AppendInterval(delayTime)
                .Append(goods.transform.DOScale(1.5f, 0.5f))
                .Join(goods.transform.DOMove((robedPlayerControl.flag.position + playerControl.flag.position)/2+new Vector3(200,0,0), 0.5f))
                .Append(goods.transform.DOScale(0.5f, 0.5f))
                .Join(goods.transform.DOMove(playerControl.flag.position, 0.5f))
                .onComplete = () =>
                {
                    Destroy(goods);
                    RefreshPlayerInfo(playerSeat);
                    if (callback != null) callback();
                };
        }
        /// <summary>
        /// Refreshes playerSeat's panel and calls callBack synchronously, with no animation and no
        /// counter changes in this method.
        /// </summary>
        private void TradeWithOther(int playerSeat,int tradePlayerSeat,List<int> useGoods,List<int> tradeGoods, Action callBack)
        {
            var playerControl = playerControls[playerSeat];
            var tradePlayerControl = playerControls[tradePlayerSeat];
            
            RefreshPlayerInfo(playerSeat);
            if (callBack != null) callBack();
        }
        /// <summary>
        /// Gives playerSeat a new card of cardType, marked not usable, as soon as the method is
        /// called. How payment and the deck counter are shown depends on the mode.
        /// </summary>
        private void PlayerBuyCard(int playerSeat,int cardType,Action callBack)
        {
            var playerControl = playerControls[playerSeat];
            playerControl.cards.Add( new CardBean()
            {
                cardType = cardType,
                canUse = false,
            });

            // In Single and Guide modes the card is paid with one each of types 3, 4 and 5. The
            // front image is shown only when the buyer is the local player; other players get the
            // card back.
            if (GameSettingControl.Instance().mode == GameMode.Single ||GameSettingControl.Instance().mode == GameMode.Guide)
            {
                SendResourceToBuild(playerSeat, 3, Btn_BuyCard.transform.position, 0);
                SendResourceToBuild(playerSeat, 4, Btn_BuyCard.transform.position, 0.1f);
                SendResourceToBuild(playerSeat, 5, Btn_BuyCard.transform.position, 0.2f,
                    () =>
                    {
                        audioPlayer.playSound(sound_buyCard);

                        GameObject goods = null;
                        if (playerSeat == meSeat)
                        {
                            goods = Instantiate(Prefab_UseCard);
                            goods.GetComponent<Image>().sprite = CardImgs[cardType - 1];
                        }
                        else
                        {
                            goods = Instantiate(Prefab_SendCard);
                        }
                        goods.transform.SetParent(layer_adder.transform,false);
                        goods.transform.position = Btn_BuyCard.transform.position;
                        goods.transform.localScale = Vector3.zero;

                        // The deck list loses its first card in this branch only, and the counter
                        // label is rebuilt from the list size.
                        gameCards.RemoveAt(0);
                        CardsNum.text = gameCards.Count+"";

                        // The card flies to the screen point of the world origin while growing to
                        // 1.5, waits 0.5 s, then shrinks to 0.1 on its way to the buyer's flag.
                        DOTween.Sequence()
                            .Append(goods.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 1))
                            .Join(goods.transform.DOScale(1.5f, 1))
                            .AppendInterval(0.5f)
                            .Append(goods.transform.DOMove(playerControl.flag.position, 0.5f))
                            .Join(goods.transform.DOScale(0.1f, 0.5f))
                            .onComplete = () =>
                            {
                                Destroy(goods);
                                RefreshPlayerInfo(playerSeat);
                                // Only card types above 4 run the game-over check. If it ends the
                                // game, callBack is not called.
                                if (cardType>4)
                                {
                                    if (JudgeGameOver(playerControl)) return;
                                }
                                if (callBack != null) callBack();
                            };
                    });
            }
            else
            {
                // For the local player in Online mode, ToActionState runs first and no payment
                // icons are sent. The counter is decremented by parsing its own label, and the buy
                // button is disabled when it reaches 0. The gameCards list is not touched.
                if (playerSeat == meSeat && GameSettingControl.Instance().mode == GameMode.Online)
                {
                    ToActionState();
                    var goods = Instantiate(Prefab_UseCard);
                    goods.GetComponent<Image>().sprite = CardImgs[cardType-1];
                    goods.transform.SetParent(layer_adder.transform, false);
                    goods.transform.position = Btn_BuyCard.transform.position;
                    goods.transform.localScale = Vector3.zero;
                    CardsNum.text = int.Parse(CardsNum.text)-1+"";
                    if (int.Parse(CardsNum.text) == 0)
                    {
                        Btn_BuyCard.interactable = false;
                    }
                   
                    DOTween.Sequence()
                    .Append(goods.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 1))
                    .Join(goods.transform.DOScale(1.2f, 1))
                    .AppendInterval(0.5f)
                    .Append(goods.transform.DOMove(playerControl.flag.position, 0.5f))
                    .Join(goods.transform.DOScale(0.1f, 0.5f))
                    .onComplete = () =>
                    {
                        Destroy(goods);
                        RefreshPlayerInfo(playerSeat);
                        if (callBack != null) callBack();
                    };
                }
                else
                {
                    // In any other case (another player online, or other modes) the payment icons
                    // play, the card back is shown and the label is decremented. No game-over
                    // check runs here.
                    SendResourceToBuild(playerSeat, 3, Btn_BuyCard.transform.position, 0);
                    SendResourceToBuild(playerSeat, 4, Btn_BuyCard.transform.position, 0.1f);
                    SendResourceToBuild(playerSeat, 5, Btn_BuyCard.transform.position, 0.2f,
                        () =>
                        {
                            var goods = Instantiate(Prefab_SendCard);
                            goods.transform.SetParent(layer_adder.transform, false);
                            goods.transform.position = Btn_BuyCard.transform.position;
                            goods.transform.localScale = Vector3.zero;
                            CardsNum.text = int.Parse(CardsNum.text)-1+"";
                            DOTween.Sequence()
                                .Append(goods.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 1))
                                .Join(goods.transform.DOScale(1.2f, 1))
                                .AppendInterval(0.5f)
                                .Append(goods.transform.DOMove(playerControl.flag.position, 0.5f))
                                .Join(goods.transform.DOScale(0.1f, 0.5f))
                                .onComplete = () =>
                                {
                                    Destroy(goods);
                                    RefreshPlayerInfo(playerSeat);
                                    if (callBack != null) callBack();
                                };
                        });
                }
            }
        }
    }
}
