/*
 * Drives the turn flow of the board game for single-player, tutorial and online modes, along with
 * the buttons around it. Online, a confirmed local action is serialized into a room sync message
 * and sent, and then applied locally. In single and tutorial play it is applied and followed by
 * the next step. StartSingleGame builds a shuffled map and card deck, then SingleGamePlayerAction
 * and NextPlayerAction alternate through two setup rounds and then dice turns, while AIAction
 * chains computer moves through callbacks. turnSeat, meSeat, gameInitState, actionState and
 * actionBeanHold are shared across these methods, and delayed steps are scheduled with Invoke by
 * method name.
 */
using CatanIsland;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using Tool;
using System;
using System.Linq;
using Random = UnityEngine.Random;
using LitJson;

namespace CatanIsland
{
    public partial class GameControl : AlvaraGameControl
    {
        /// <summary>
        /// Applies the action held in actionBeanHold once the player confirms it. Each branch
        /// clears its own highlights and toast before drawing the result, so old markers do not
        /// stay clickable. Follow-up steps run inside the callbacks passed to the build, road,
        /// upgrade and robber helpers.
        /// </summary>
        public void Btn_Sure_Click()
        {
            audioPlayer.playSound(sound_btn);
            actionBeanHold.hasPost = true;
            view_Sure.SetActive(false);
            CatanPlayerControl playerControl = playerControls[meSeat];
            switch (actionBeanHold.actionType)
            {
                case ActionTypeNo.BUILD:                                                                                       //修建房屋
                    // Online, the held action becomes the JSON body of a room sync message and is
                    // sent before the building is drawn locally. The ROAD, LEVELUP, BUY_CARD,
                    // ROBE_BUILD and ROBE_MOVE_RESOURCE branches below follow the same pattern.
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {                   //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                        Dictionary<string, object> actionDic = new Dictionary<string, object>();
                        actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                        actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
                    }
                    HighlightCanBuildsLocations(false);                                                 //消除可以建造房屋的位置
                    toastView.SetActive(false);
                    CreateBuild(meSeat, actionBeanHold.position, 0f, () =>
                    {                                                          //建立房屋
                        // A gameInitState below 2 means one of the two setup rounds that
                        // NextPlayerAction advances through. In those rounds no dice are rolled
                        // and every building must be followed by a road.
                        if (gameInitState != 2)
                        {                                               //不是正常游戏 跳过投骰子阶段
                            // A count of 2 marks the player's second setup building. Only that
                            // building grants starting resources from its neighbouring tiles.
                            if (playerControl.Builded1Num == 2)
                            {                                           //第二次确认建房子
                                List<PiceCoontrol> pices = new List<PiceCoontrol>();                           //玩家建造位置临接的地块集合
                                foreach (PiceCoontrol pice in buildControls[actionBeanHold.position].piceCoontrols)
                                { //遍历建造位置临接地块集合  除去沙漠类型地块
                                    if (pice.resourceType != 0)
                                    {
                                        pices.Add(pice);
                                    }
                                }
                                // When every adjacent tile is the desert, no resources are
                                // granted, and the player places the road as usual.
                                if (pices.Count == 0)
                                {                                       //没有 修建道路
                                    if (GameSettingControl.Instance().mode == GameMode.Single)
                                    {
                                        HighlightCanRoadLocations(true);                                   //制定位置高亮
                                        ShowToastInfo("请点击修建道路");
                                    }
                                }
                                else
                                {                                       //存在 向玩家方法资源 并修建道路
                                    // Only the last resource animation gets the callback, so the
                                    // road prompt appears once, after every grant has started. For
                                    // example, with two non-desert neighbours the first
                                    // SendResourceToPlayer call gets null and the second gets the
                                    // highlighting callback.
                                    for (var i = 0; i < pices.Count; i++)
                                    {
                                        PiceCoontrol pice = pices[i];
                                        // The tile's world position is turned into a screen point
                                        // so the resource animation starts over that tile.
                                        Vector3 v3 = MainCamera.WorldToScreenPoint(piceCoontrols[piceCoontrols.IndexOf(pice)].transform.position);
                                        if (i == pices.Count - 1)
                                        {
                                            SendResourceToPlayer(turnSeat, pice.resourceType, v3, 0.0f, () =>
                                            {
                                                if (GameSettingControl.Instance().mode == GameMode.Single)
                                                {
                                                    HighlightCanRoadLocations(true);                                   //制定位置高亮
                                                    ShowToastInfo("请点击修建道路");
                                                }
                                            });
                                        }
                                        else
                                        {
                                            SendResourceToPlayer(turnSeat, pice.resourceType, v3, 0.0f, null);
                                        }
                                    }
                                }
                            }
                            else
                            {                                           //第一次确修建房子 修建道路即可
                                // After the first setup building the player only places a road.
                                // Resource grants are kept for the second building.
                                if (GameSettingControl.Instance().mode == GameMode.Single)
                                {
                                    HighlightCanRoadLocations(true);                                   //制定位置高亮
                                    ShowToastInfo("请点击修建道路");
                                }
                            }
                        }
                        if (GameSettingControl.Instance().mode == GameMode.Guide)
                        {                    //教程模式 提示下一步
                            ShowNextStepInPage();
                        }
                    });
                    break;
                case ActionTypeNo.ROAD:                                                                                        //修建道路
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {               //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                        Dictionary<string, object> actionDic = new Dictionary<string, object>();
                        actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                        actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
                    }
                    HighlightCanRoadLocations(false);                                                  //消除高亮
                    toastView.SetActive(false);
                    // CreateRoad supplies the flag to this callback. When no road card is active
                    // and the flag is true, the player goes straight back to the action state.
                    CreateRoad(meSeat, actionBeanHold.position, 0.0f, isUseCardEnd =>
                    {                                            //修建道路
                        // While a road-building card is in use, the player keeps placing roads for
                        // as long as a legal spot remains.
                        if (actionState == PlayerActionState.RoadCard)
                        {                                           //操作为使用卡牌
                            if (GameSettingControl.Instance().mode == GameMode.Single)
                            {            //单机游戏判断剩余位置 
                                bool findRoad = false;
                                // Scans every road slot and stops at the first one that
                                // JudgeCanRoad accepts for this seat. If none is found, the card
                                // ends early.
                                foreach (RoadControl roadControl in roadControls)
                                {
                                    if (JudgeCanRoad(meSeat, roadControl))
                                    {
                                        findRoad = true;
                                        break;
                                    }
                                }
                                if (findRoad)
                                {                               //存在 继续高亮位置  
                                    HighlightCanRoadLocations(true);
                                }
                                else
                                {                                               //不存在结束
                                    // Ending the card destroys its object, sets the state back to
                                    // Idle and clears the remaining road count, and only then
                                    // restores the normal action state.
                                    if (usingCard != null) Destroy(usingCard);
                                    actionState = PlayerActionState.Idle;            //操作修改为普通 
                                    roadCardNum = 0;
                                    ToActionState();
                                }
                            }
                        }
                        else
                        {
                            if (isUseCardEnd)
                            {
                                ToActionState();
                            }
                            else
                            {
                                if (gameInitState != 2)
                                {                                       //不是正常游戏 跳过投骰子阶段
                                    if (GameSettingControl.Instance().mode == GameMode.Single)
                                    {                           //单机模式
                                        // In setup, a finished road ends the human's setup turn.
                                        // Invoke names the method as a string, so renaming
                                        // NextPlayerAction breaks this call.
                                        Invoke("NextPlayerAction", 1f);
                                    }
                                }
                            }
                        }
                        if (GameSettingControl.Instance().mode == GameMode.Guide)
                        {                    //教程模式 提示下一步
                            ShowNextStepInPage();
                        }
                    });
                    break;
                case ActionTypeNo.LEVELUP:                                                                                    //提升房屋为城市
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {            //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                        Dictionary<string, object> actionDic = new Dictionary<string, object>();
                        actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                        actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
                    }
                    // An upgrade has no follow-up step apart from the tutorial prompt.
                    HighlightCanLevelUpBuilds(false);                                                  //消除高亮
                    toastView.SetActive(false);
                    LevelUpBuild(meSeat, actionBeanHold.position, 0.0f, () =>
                    {                      //升级房子
                        if (GameSettingControl.Instance().mode == GameMode.Guide)
                        {           //教程模式 提示下一步
                            ShowNextStepInPage();
                        }
                    });
                    break;
                case ActionTypeNo.BUY_CARD:                                                                                   //买卡
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {                           //添加资源收集哦动画
                        // As the purchase animation, resource types 3, 4 and 5 fly to the buy
                        // button 0.1 seconds apart.
                        SendResourceToBuild(meSeat, 3, Btn_BuyCard.transform.position, 0.0f);
                        SendResourceToBuild(meSeat, 4, Btn_BuyCard.transform.position, 0.1f);
                        SendResourceToBuild(meSeat, 5, Btn_BuyCard.transform.position, 0.2f);
                        //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                        Dictionary<string, object> actionDic = new Dictionary<string, object>();
                        actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                        actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
                    }
                    // Single and tutorial play resolve the purchase here with no callback. Online
                    // play only animates and sends the request at this point.
                    if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                    {           //单机模式 教程模式判断卡牌  从gameCards顶部拿起一张卡牌
                        // gameCards was shuffled in CreateSingleGameData, and index 0 is treated
                        // as the top of the deck.
                        int cardNum = gameCards[0];
                        PlayerBuyCard(meSeat, cardNum, null);
                    }

                    break;
                case ActionTypeNo.ROBE_BUILD:                                                                        //检查建造位置
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {      //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                        Dictionary<string, object> actionDic = new Dictionary<string, object>();
                        actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                        actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
                    }
                    HighlightCanRobePices(false);                                                         //消除高亮
                    toastView.SetActive(false);
                    // The robber is placed first. The buildings around its new tile are worked out
                    // only in the completion callback.
                    PutRobber(actionBeanHold.position, true, () =>
                    {                              //放置强盗位置
                        List<BuildControl> builds = ComputeCanRobeBuilds(actionBeanHold.position);                    //计算放置强盗周围的房屋

                        if (builds.Count > 0)
                        {
                            if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                            {  //单机模式 教程模式
                                // findShift becomes true only when at least two buildings belong
                                // to different seats. For seats [2, 2, 1], the loop reaches
                                // builds[2], finds it differs from builds[0] and sets the flag.
                                // With a single building the loop never runs and the flag stays
                                // false.
                                bool findShift = false;
                                if (builds.Count > 1)
                                {
                                    BuildControl tempBuildControl = builds[0];
                                    for (int i = 1; i < builds.Count; i++)
                                    {
                                        if (builds[i].playerSeat != tempBuildControl.playerSeat)
                                        {
                                            findShift = true;
                                            break;
                                        }
                                    }
                                }
                                if (findShift)
                                {                                   //存在不同玩家 需要用户选择
                                    ShowToastInfo("请选择一位玩家掠夺资源");
                                    HighlightCanRobeBuilds(true);
                                }
                                else
                                {
                                    // With only one owner the target is picked automatically, and
                                    // it can be the current player's own building. The toast is
                                    // shown, but the robbery still goes ahead.
                                    if (builds[0].playerSeat == meSeat)
                                    {
                                        ShowToast("你把自己抢劫了!");
                                    }
                                    // ComputeRobeResource returns -1 when the target holds
                                    // nothing, and that value is passed on unchanged.
                                    GetResourceFromPlayer(meSeat, builds[0].playerSeat, ComputeRobeResource(playerControls[builds[0].playerSeat]), 0f, () =>
                                    {
                                        if (usingCard != null) Destroy(usingCard);
                                        dice1.gameObject.SetActive(false);
                                        dice2.gameObject.SetActive(false);
                                        ToActionState();
                                    });
                                }
                            }
                        }
                        else
                        {
                            // With no buildings beside the robber nothing is stolen. The same
                            // cleanup as after a robbery still runs: the card object is destroyed,
                            // the dice are hidden and the action state is restored.
                            if (usingCard != null) Destroy(usingCard);
                            dice1.gameObject.SetActive(false);
                            dice2.gameObject.SetActive(false);
                            ToActionState();
                        }
                    });
                    break;
                case ActionTypeNo.ROBE_MOVE_RESOURCE:                                                              //从玩家身上掠夺资源
                    if (GameSettingControl.Instance().mode == GameMode.Online)
                    {  //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                        Dictionary<string, object> actionDic = new Dictionary<string, object>();
                        actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                        actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                        NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
                    }
                    HighlightCanRobeBuilds(false);                                                        //消除高亮
                    toastView.SetActive(false);
                    if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
                    {      //单机模式 教程模式 定义资源掠夺玩家
                        // robPlayerSeat holds the seat chosen for this robbery. Choosing one's own
                        // seat only adds a toast, and the robbery still proceeds.
                        if (actionBeanHold.robPlayerSeat == meSeat)
                        {
                            ShowToast("你把自己抢劫了!");
                        }
                        GetResourceFromPlayer(meSeat, actionBeanHold.robPlayerSeat, ComputeRobeResource(playerControls[actionBeanHold.robPlayerSeat]), 0f, () =>
                        {
                            if (usingCard != null) Destroy(usingCard);
                            dice1.gameObject.SetActive(false);
                            dice2.gameObject.SetActive(false);
                            ToActionState();
                        });
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts a dice roll for the local player. The button is disabled at once so that a second
        /// click cannot start another roll.
        /// </summary>
        public void Btn_Dice_Click()
        {
            audioPlayer.playSound(sound_btn);
            toastView.SetActive(false);
            Btn_Dice.interactable = false;
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {                           //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                // Online, the dicing animation starts with no delay and no callback. Only a
                // DIO_DICE request carrying the user id is sent, and no dice values are chosen
                // here.
                ShowPlayerDicing(meSeat, 0.0f, null);
                actionBeanHold = new PlayerActionBean();
                actionBeanHold.playerId = NetManager.Instance().userData.userid;
                actionBeanHold.actionType = ActionTypeNo.DIO_DICE;
                Dictionary<string, object> actionDic = new Dictionary<string, object>();
                actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
            }
            // Single and tutorial rolls are resolved locally after a one-second dicing animation.
            if (GameSettingControl.Instance().mode == GameMode.Single || GameSettingControl.Instance().mode == GameMode.Guide)
            {         //单机模式  定义骰子数量
                if (GameSettingControl.Instance().mode == GameMode.Guide)
                {
                    guideView.transform.GetChild(0).gameObject.SetActive(false);
                }
                ShowPlayerDicing(meSeat, 1.0f, () =>
                {
                    // The tutorial always rolls 2 and 4, which total 6, so it never reaches the
                    // discard branch for 7. The integer form of Random.Range excludes its upper
                    // bound, so each random die gives 1 to 6.
                    int diceNum1 = GameSettingControl.Instance().mode == GameMode.Guide ? 2 : Random.Range(1, 7);
                    int diceNum2 = GameSettingControl.Instance().mode == GameMode.Guide ? 4 : Random.Range(1, 7);
                    ShowPlayerDiceNum(turnSeat, new List<int>() { diceNum1, diceNum2 }, () =>
                    {
                        // A total of 7 leads to discarding instead of paying out. Any other total
                        // from 2 to 12 pays resources through SendResourcesAfterDice before the
                        // action state is restored.
                        if (diceNum1 + diceNum2 == 7)
                        {   //如果等于七 弃牌处理
                            SingleGamePlayersDropResources();
                        }
                        else
                        {                            //其他
                            SendResourcesAfterDice(diceNum1 + diceNum2, () =>
                            {
                                dice1.gameObject.SetActive(false);
                                dice2.gameObject.SetActive(false);
                                ToActionState();
                                if (GameSettingControl.Instance().mode == GameMode.Guide)
                                {                //教程模式 提示下一步
                                    ShowNextStepInPage();
                                }
                            });
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Ends the local player's turn. In tutorial mode the button does nothing.
        /// </summary>
        public void Btn_FinishAction_Click()
        {
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {             //教程模式 直接退出
                return;
            }
            // Online, a FINISH bean carrying the local user id is sent before the local view
            // changes.
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {                          //如果是联网模式  需要判断当前玩家位置 并发送消息告诉其他玩家
                actionBeanHold = new PlayerActionBean();
                actionBeanHold.playerId = NetManager.Instance().userData.userid;
                actionBeanHold.actionType = ActionTypeNo.FINISH;
                Dictionary<string, object> actionDic = new Dictionary<string, object>();
                actionDic.Add("code", Contans.ROOM_SYN_MESSAGE);
                actionDic.Add("body", JsonMapper.ToJson(actionBeanHold));
                NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(actionDic));
            }
            toastView.SetActive(false);
            audioPlayer.playSound(sound_btn);
            // The local player's card status is set to false, and the view switches to the waiting
            // state for the other seats.
            playerControls[meSeat].ChangeCardStatus(false);
            ToOtherPlayerActionState();
            if (GameSettingControl.Instance().mode == GameMode.Single)
            {          //单机模式下 切换玩家操作
                // Only single play moves to the next seat locally, after a one-second delay.
                Invoke("NextPlayerAction", 1f);
            }
        }
        /// <summary>
        /// In single play this restarts a fresh game on the same scene. In every other mode it acts
        /// the same as confirming exit.
        /// </summary>
        public void Btn_Continue_Click()
        {
            audioPlayer.playSound(sound_btn);
            GameMode gameMode = GameSettingControl.Instance().mode;
            if (gameMode == GameMode.Single)
            {
                View_GameOver.SetActive(false);
                ResetSingleGame();
                StartSingleGame();
            }
            else
            {
                Btn_SureExit_Click();
            }
        }

        public void Btn_Share_Click()
        {
            audioPlayer.playSound(sound_btn);
            if (GameSettingControl.Instance().mode == GameMode.Guide)
            {
                ShowToast("此模式不支持分享");
                return;
            }
            CommonFunc.ShowMessage("暂时不支持分享", 0f);
        }

        public void Btn_ExitGame_Click()
        {
            view_SureExit.SetActive(true);
        }

        public void Btn_CancelExit_Click()
        {
            view_SureExit.SetActive(false);
        }

        /// <summary>
        /// Leaves the match. timeNow is reset to zero and the screen sleep timeout goes back to the
        /// system setting. Whichever exit path runs, the screen is then switched back to portrait.
        /// </summary>
        public void Btn_SureExit_Click()
        {
            view_SureExit.SetActive(false);
            audioPlayer.playSound(sound_btnExit);
            timeNow = 0f;

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            if (GameSettingControl.Instance().mode == GameMode.Online)
            {
                // A seat of -1 means a spectator. A spectator asks to leave the room before the
                // game is finished.
                if (meSeat == -1)
                {
                    NetManager.Instance().RequestLeaveRoom();
                }
                CommonFunc.FinishGame();
            }
            else if (GameSettingControl.Instance().mode == GameMode.History)
            {
                // History mode is a replay and leaves through the replay exit. All other
                // non-online modes load the Hall scene directly.
                CommonFunc.ReturnSceneFromReplay();
            }
            else
            {
                SceneManager.LoadScene("Hall");
            }
            SysInfo.SetScreenOrientation(ScreenOrientation.Portrait);                       //  将游戏方向改为竖屏
        }

        /// <summary>
        /// Both ad buttons call the same helper, differing only in the boolean and in the button
        /// object passed along.
        /// </summary>
        public void Btn_ZSJL_Click()
        {
            CommonFunc.PlayAdsInGame(true, btn_zsjl);
        }

        public void Btn_ZLBH_Click()
        {
            CommonFunc.PlayAdsInGame(false, btn_zlbh);
        }

        /// <summary>
        /// Starts a single-player match with seat 0 moving first. The human gets a random seat from
        /// 0 to Count - 1, because the integer Random.Range excludes its upper bound.
        /// </summary>
        void StartSingleGame()
        {                                        //开始游戏
            turnSeat = 0;
            // dateStart records the wall-clock start time of the match.
            dateStart = System.DateTime.Now;                                                       //记录游戏时长
            int playerSeat = Random.Range(0, playerControls.Count);
            SetUpPlayers(playerSeat);                                                         //设置玩家信息 行为
            audioPlayer.playSound(sound_gameStart);
            ShowMap(CreateSingleGameData(), true, () =>
            {                                   //展示地图
                // SingleGamePlayerAction is invoked by name one second after the map is shown, so
                // it must keep that exact name.
                Invoke("SingleGamePlayerAction", 1f);
            });
        }

        /// <summary>
        /// The parameter hides the field of the same name, so this.meSeat is used to store it. The
        /// human's seat is filled from the logged-in user's data. Every other seat becomes a
        /// computer player whose playerId equals its seat index and whose name is numbered from
        /// one, so seat 2 shows number 3.
        /// </summary>
        void SetUpPlayers(int meSeat)
        {  //设置每个玩家顺序
            this.meSeat = meSeat;
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl playerControl = playerControls[i];
                if (i == this.meSeat)
                {
                    playerControl.nicknameLabel.text = NetManager.Instance().userData.nickname;
                    // In tutorial mode the human gets the fixed id -1000 instead of the user id.
                    playerControl.playerId = GameSettingControl.Instance().mode == GameMode.Guide ? -1000 : NetManager.Instance().userData.userid;
                    playerControl.headIconImage.GetComponent<AsyncImageDownload>().SetAsyncImage(NetManager.Instance().userData.iconurl, playerControl.headIconImage);
                    playerControl.skinUrlList = NetManager.Instance().userData.wearedUrlList;
                    playerControl.vip.SetActive(NetManager.Instance().userData.isvip);
                }
                else
                {
                    playerControl.playerId = i;
                    playerControl.nicknameLabel.text = "机器人" + (i + 1) + "号";
                    playerControl.headIconImage.sprite = AIHead;
                    playerControl.skinUrlList = new List<string> {
                        "http://skins.example/wao/skin/base.png"
                    };
                }
                // One skin image is created per URL under the player's skin container. SetParent
                // with false keeps the prefab's local layout instead of its world position. This
                // method does not remove any earlier images.
                foreach (string skinUrl in playerControl.skinUrlList)
                {
                    GameObject gameObject = Instantiate(Prefab_Skin);
                    Image skinImage = gameObject.GetComponent<Image>();
                    gameObject.transform.SetParent(playerControl.skin, false);
                    skinImage.GetComponent<AsyncImageDownload>().SetAsyncImage(skinUrl, skinImage);
                }
            }
        }
        //玩家操作阶段
        void SingleGamePlayerAction()
        {
            // Runs one turn for turnSeat. In setup the human is prompted to place a building, and
            // in normal play to roll the dice; the rest of their turn comes through the button
            // handlers. Computer seats play the whole turn through chained callbacks.
            HighlightPlayer();                                                               //播放玩家环绕粒子
            CatanPlayerControl playerControl = playerControls[turnSeat];
            if (turnSeat == meSeat)
            {                                              //该玩家为我
                audioPlayer.playSound(sound_yourTurn);
                buyResourceControl.CloseView();                                               //关闭资源兑换面板
                useCardControl.CloseView();                                                   //关闭使用卡牌面板
                if (gameInitState != 2)
                {                                                   //不是正常游戏 跳过投骰子阶段
                    ShowToastInfo("请点击放置建筑!");
                    HighlightCanBuildsLocations(true);                                              //制定位置高亮
                }
                else
                {
                    ShowToastInfo("请投骰子");
                    ToDiceState();
                }
            }
            else
            {
                // In the first setup round the computer places a building, then a road after a
                // half-second delay, then passes the turn.
                if (gameInitState == 0)
                {                                           //第一轮放置房子
                    int buildNum = CatanAIControl.Instance().ComputeBuildPosition(this, turnSeat);
                    CreateBuild(turnSeat, buildNum, 0f, () =>
                    {                            //放置房子
                        CreateRoad(turnSeat, CatanAIControl.Instance().ComputRoadPosition(this, turnSeat), 0.5f, isUseCardEnd =>
                        {                  //放置道路
                            Invoke("NextPlayerAction", 1f);
                        });
                    });
                }
                else if (gameInitState == 1)
                {                                      //第二轮放置房子
                    // The second setup round mirrors the human path in Btn_Sure_Click. Each
                    // non-desert neighbour of the new building grants its resource, and only the
                    // last grant's callback places the road and passes the turn.
                    int buildNum = CatanAIControl.Instance().ComputeBuildPosition(this, turnSeat);
                    CreateBuild(turnSeat, buildNum, 0f, () =>
                    {                            //放置房子
                        List<PiceCoontrol> listPice = new List<PiceCoontrol>();                  //取资源
                        foreach (PiceCoontrol pice in buildControls[buildNum].piceCoontrols)
                        {
                            if (pice.resourceType != 0)
                            {
                                listPice.Add(pice);
                            }
                        }
                        if (listPice.Count == 0)
                        {                                    //不存在资源 修建道路
                            CreateRoad(turnSeat, CatanAIControl.Instance().ComputRoadPosition(this, turnSeat), 0f, isUseCardEnd =>
                            {
                                Invoke("NextPlayerAction", 1f);
                            });
                        }
                        else
                        {                                                   //存在立即放置资源图片
                            for (var i = 0; i < listPice.Count; i++)
                            {
                                PiceCoontrol pice = listPice[i];
                                Vector3 v3 = MainCamera.WorldToScreenPoint(piceCoontrols[piceCoontrols.IndexOf(pice)].transform.position);
                                if (i == listPice.Count - 1)
                                {
                                    SendResourceToPlayer(turnSeat, pice.resourceType, v3, 0.0f, () =>
                                    {
                                        CreateRoad(turnSeat, CatanAIControl.Instance().ComputRoadPosition(this, turnSeat), 0f, isUseCardEnd =>
                                        {
                                            Invoke("NextPlayerAction", 1f);
                                        });
                                    });
                                }
                                else
                                {
                                    SendResourceToPlayer(turnSeat, pice.resourceType, v3, 0.0f, null);
                                }
                            }
                        }
                    });
                }
                else
                {                                                          //正常游戏阶段
                    // In a normal turn the computer rolls two random dice. A total of 7 leads to
                    // discarding; otherwise resources are paid out and AIAction takes over.
                    ShowPlayerDicing(turnSeat, 1.0f, () =>
                    {
                        int diceNum1 = Random.Range(1, 7);
                        int diceNum2 = Random.Range(1, 7);
                        ShowPlayerDiceNum(turnSeat, new List<int>() { diceNum1, diceNum2 }, () =>
                        {
                            if (diceNum1 + diceNum2 == 7)
                            {
                                //如果等于七 弃牌处理
                                SingleGamePlayersDropResources();
                            }
                            else
                            {
                                //其他
                                SendResourcesAfterDice(diceNum1 + diceNum2, () =>
                                {
                                    dice1.gameObject.SetActive(false);
                                    dice2.gameObject.SetActive(false);
                                    AIAction();
                                });
                            }
                        });
                    });
                }
            }
        }
        //操作阶段后玩家切换
        void NextPlayerAction()
        {
            // Nothing moves once the game is over, which also stops any delayed Invoke that fires
            // after that point.
            if (actionState == PlayerActionState.GameOver)
            {
                return;
            }
            // The player whose turn just ended has its card status set to true before turnSeat
            // changes.
            playerControls[turnSeat].ChangeCardStatus(true);
            // Seats move in snake order. With four players, round 0 runs seats 0, 1, 2 and 3. When
            // turnSeat reaches 4 it is set back to 3, so seat 3 plays twice in a row and round 1
            // runs 3, 2, 1 and 0. When it reaches -1 it becomes 0, and normal play starts with
            // seat 0 again. stepCount counts each completed pass.
            switch (gameInitState)
            {
                case 0:                                                                                     //第一轮
                    turnSeat++;
                    if (turnSeat == playerControls.Count)
                    {                                           //第一轮结束
                        turnSeat = playerControls.Count - 1;
                        gameInitState = 1;
                        stepCount++;
                    }
                    break;
                case 1:                                                                                     //第二轮
                    turnSeat--;
                    if (turnSeat == -1)
                    {                                                           //第二轮结束
                        turnSeat = 0;
                        gameInitState = 2;
                        stepCount++;
                    }
                    break;
                case 2:                                                                                     //游戏进行
                    turnSeat++;
                    if (turnSeat == playerControls.Count)
                    {                                           //一轮结束
                        turnSeat = 0;
                        stepCount++;
                    }
                    break;
            }
            SingleGamePlayerAction();
        }
        //AI操作
        void AIAction()
        {
            if (actionState == PlayerActionState.GameOver)
            {
                return;
            }
            // Asks the AI for one action at a time. Building, placing a road, upgrading, buying a
            // resource or buying a card each call AIAction again from their callback. The chain
            // therefore runs until the AI returns FINISH or the game ends.
            PlayerActionBean playerActionBean = CatanAIControl.Instance().ComputeAction(this, turnSeat);                  //计算AI操作
            switch (playerActionBean.actionType)
            {                                                          //分类型判断AI操作
                case ActionTypeNo.BUILD:
                    CreateBuild(playerActionBean.seatNum, playerActionBean.position, 0.0f, () =>
                    {              //AI操作建房
                        AIAction();                                                                //继续AI操作
                    });
                    break;
                case ActionTypeNo.ROAD:
                    CreateRoad(playerActionBean.seatNum, playerActionBean.position, 0.0f, isUseCardEnd =>
                    {         //AI操作修路
                        AIAction();                                                                //继续AI操作
                    });
                    break;
                case ActionTypeNo.LEVELUP:
                    LevelUpBuild(playerActionBean.seatNum, playerActionBean.position, 0.0f, () =>
                    {            //AI提升城市
                        AIAction();                                                                //继续AI操作
                    });
                    break;
                case ActionTypeNo.BUY_RESOURCE:
                    PlayerBuyResource(playerActionBean.seatNum, playerActionBean.resource[0], playerActionBean.castoff, () =>
                    {
                        AIAction();                                                                //继续AI操作
                    });
                    break;
                case ActionTypeNo.BUY_CARD:
                    PlayerBuyCard(playerActionBean.seatNum, playerActionBean.cardIndex, () =>
                    {
                        AIAction();                                                                //继续AI操作
                    });
                    break;
                case ActionTypeNo.PROPERTY_CARD:
                    // No continuation is passed here, so this call does not restart the chain by
                    // itself.
                    UseCard(playerActionBean.seatNum, playerActionBean.cardIndex);
                    break;
                case ActionTypeNo.FINISH:
                    // FINISH hands the turn to the next seat one second later.
                    Invoke("NextPlayerAction", 1f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a random single-player map and card deck. The card list is shuffled and stored in
        /// gameCards. The 19 tile types are shuffled, a spiral visiting order over board positions
        /// is built, and dice numbers are dealt along that spiral.
        /// </summary>
        MapBean CreateSingleGameData()
        {                                     //生成游戏地图数据
            // The deck holds 25 cards: two of type 1, fourteen of type 2, two of type 3, two of
            // type 4, and one each of types 5 to 9.
            List<int> treasureCards = new List<int> {
                1, 1,
                2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2,
                3, 3,
                4, 4,
                5, 6, 7, 8, 9
            };                   //准备游戏牌集合

            // Each position swaps with a random position anywhere in the list, so the list is
            // reordered in place.
            for (int i = 0; i < treasureCards.Count; i++)
            {                                //洗牌
                int indexRandom = Random.Range(0, treasureCards.Count);
                int tempIndex = treasureCards[i];
                treasureCards[i] = treasureCards[indexRandom];
                treasureCards[indexRandom] = tempIndex;
            }
            gameCards = treasureCards;

            // There are 19 tile types, one per board position: four 1s, three 2s, four 3s, four
            // 4s, three 5s and one 0, the desert. Later, pices[j] takes resources[j], so the
            // shuffle decides which type sits at board position j.
            List<int> resources = new List<int> { 1, 1, 1, 1, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 0 };                     //准备地块资源数量
            for (int i = 0; i < resources.Count; i++)
            {                                  //洗牌
                int indexRandom = Random.Range(0, resources.Count);
                int tempIndex = resources[i];
                resources[i] = resources[indexRandom];
                resources[indexRandom] = tempIndex;
            }

            List<int> resourceIndexs = new List<int>();

            // The outer ring and middle ring list board positions in walking order. Position 9 is
            // added last as the centre, so the three parts cover all 19 positions.
            List<int> outer = new List<int> { 0, 3, 7, 12, 16, 17, 18, 15, 11, 6, 2, 1 };                          //外围地块集合

            List<int> middle = new List<int> { 4, 8, 13, 14, 10, 5 };                                 ///中间地块集合

            // The outer ring is rotated to start at a random entry. For index 3 this gives 12, 16,
            // 17, 18, 15, 11, 6, 2, 1, 0, 3, 7.
            int index = Random.Range(0, outer.Count);                                           //生成地图资源集合的前半段
            resourceIndexs.AddRange(outer.GetRange(index, outer.Count - index));
            resourceIndexs.AddRange(outer.GetRange(0, index));

            // The middle ring starts at the middle tile next to where the outer walk ended.
            // Continuing the example, the walk ends on 7 and GetMiddleDoorIndex gives 8. Since 8
            // sits at index 1, the middle part is 8, 13, 14, 10, 5, 4, with 9 added after it.
            int middleEndIndex = GetMiddleDoorIndex(resourceIndexs[resourceIndexs.Count - 1]);                  // 生成地图资源集合的后半段
            index = middle.IndexOf(middleEndIndex);
            resourceIndexs.AddRange(middle.GetRange(index, middle.Count - index));                        //前序部分
            resourceIndexs.AddRange(middle.GetRange(0, index));                                           //后序部分

            resourceIndexs.Add(9);

            List<PiceBean> pices = new List<PiceBean>();                                                      //创建地块对象

            for (int i = 0; i < resources.Count; i++)
            {
                PiceBean piceBean = new PiceBean();
                piceBean.hexagonResource = resources[i];
                pices.Add(piceBean);
            }

            // These are 18 numbers for the 18 non-desert tiles.
            List<int> diceNums = new List<int> { 5, 2, 6, 3, 8, 10, 9, 12, 11, 4, 8, 10, 9, 4, 5, 6, 3, 11 };    //地块点数集合


            // listNum advances only on non-desert tiles. The desert therefore gets no number, and
            // each of the 18 values is used once along the walk.
            int listNum = 0;
            for (int i = 0; i < pices.Count; i++)
            {                                       //给地块对象添加点数
                PiceBean piceBean = pices[resourceIndexs[i]];
                if (piceBean.hexagonResource != 0)
                {
                    piceBean.diceResourceNum = diceNums[listNum];
                    listNum++;
                }
            }

            MapBean actionBean = new MapBean();
            actionBean.resourceAndIndex = pices;
            return actionBean;
        }

        /// <summary>
        /// Maps the last outer position of the walk to the neighbouring middle position where the
        /// middle walk begins. Every entry of the outer list has a case, and any other value falls
        /// back to 4.
        /// </summary>
        int GetMiddleDoorIndex(int inNum)
        {
            switch (inNum)
            {                                                     //根据最后一块外围地块 定义中部靠近的外部地块
                case 0:
                    return 4;
                case 3:
                    return 8;
                case 7:
                    return 8;
                case 12:
                    return 13;
                case 16:
                    return 13;
                case 17:
                    return 14;
                case 18:
                    return 14;
                case 15:
                    return 10;
                case 11:
                    return 10;
                case 6:
                    return 5;
                case 2:
                    return 5;
                case 1:
                    return 4;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Picks a random resource type the player holds at least one of, using codes 1 wood, 2
        /// brick, 3 sheep, 4 rice and 5 stone. Each held type is equally likely whatever the
        /// amount: with 2 brick and 1 stone, res is [2, 5] and each is picked half the time. If the
        /// player holds nothing, the result is -1.
        /// </summary>
        int ComputeRobeResource(CatanPlayerControl playerControl)
        {                 //掠夺某个玩家的资源
            List<int> res = new List<int>();
            if (playerControl.wood > 0)
            {
                res.Add(1);
            }
            if (playerControl.brick > 0)
            {
                res.Add(2);
            }
            if (playerControl.sheep > 0)
            {
                res.Add(3);
            }
            if (playerControl.rice > 0)
            {
                res.Add(4);
            }
            if (playerControl.stone > 0)
            {
                res.Add(5);
            }
            if (res.Count > 0)
            {
                int randomIndex = Random.Range(0, res.Count);
                return res[randomIndex];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Copies each room member into a PlayerBean and applies it to the seat that member names.
        /// RefreshplayerState sets meSeat when a member's user id matches the local user.
        /// </summary>
        public void RefreshOnlineGamePlayers()
        {                          //刷新联机模式下玩家状态
            foreach (RoomMemberData roomMemberData in NetManager.Instance().userData.roomMemberDataList)
            {
                PlayerBean playerBean = new PlayerBean
                {
                    playerId = roomMemberData.userid,
                    nickname = roomMemberData.nickName,
                    iconurl = roomMemberData.iconUrl,
                    seatNum = roomMemberData.seatNum,
                    isonline = !roomMemberData.offLine,
                    skinUrlList = roomMemberData.skinUrlList,
                    isvip = roomMemberData.isvip,
                };
                RefreshplayerState(playerBean);
            }

            // A seat of -1 after the refresh means spectating. The exit button is shown, the
            // microphone is switched off if it was on, and the speak button shows the mic-off
            // sprite taken from a prefab's SpriteRenderer.
            if (meSeat == -1)
            {               //观战模式
                btn_exit.SetActive(true);
                if (GVoiceController.Instance().GetMicStatus())
                    GVoiceController.Instance().SwitchMic();
                btn_speak.GetComponent<Image>().sprite = Resources.Load<GameObject>("Prefabs/Catan/btnMicOff").GetComponent<SpriteRenderer>().sprite;
            }
            else
            {
                // Only a seated player in a two-player online game gets the surrender button.
                if (GameSettingControl.Instance().mode == GameMode.Online && GameSettingControl.Instance().playerNum == 2)
                {
                    btn_surrender.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Applies one member's details to its seat. seatNum indexes playerControls directly, so it
        /// has to be in range.
        /// </summary>
        void RefreshplayerState(PlayerBean playerBean)
        {     //刷新联机模式下玩家状态
            if (playerBean.playerId == NetManager.Instance().userData.userid)
            {
                meSeat = playerBean.seatNum;
            }
            CatanPlayerControl playerControl = playerControls[playerBean.seatNum];
            playerControl.playerId = playerBean.playerId;
            playerControl.nicknameLabel.text = playerBean.nickname;
            playerControl.vip.SetActive(playerBean.isvip);
            playerControl.headIconImage.GetComponent<AsyncImageDownload>().SetAsyncImage(playerBean.iconurl, playerControl.headIconImage);
            playerControl.skinUrlList = playerBean.skinUrlList;
            // A skin image is added for every URL, and this method does not remove earlier ones.
            foreach (string skinUrl in playerControl.skinUrlList)
            {
                GameObject gameObject = Instantiate(Prefab_Skin);
                Image skinImage = gameObject.GetComponent<Image>();
                gameObject.transform.SetParent(playerControl.skin, false);
                skinImage.GetComponent<AsyncImageDownload>().SetAsyncImage(skinUrl, skinImage);
            }
            // onlineFlag is shown when the player is offline and hidden when they are online.
            playerControl.onlineFlag.SetActive(!playerBean.isonline);
        }

        /// <summary>
        /// Filters raw room messages before queuing them. Text not wrapped in braces is dropped
        /// without being parsed, and only messages marked as coming from the server are kept.
        /// </summary>
        public void ReceiveMessage(string message)
        {
            if (!message.StartsWith("{") || !message.EndsWith("}"))
            {
                return;
            }
            MessageBean messageBean = JsonUtility.FromJson<MessageBean>(message);
            if (messageBean == null)
            {
                return;
            }
            if (!messageBean.fromserver)
            {                            //只接收服务器消息
                return;
            }
            // A recover message is acted on only when it is addressed to the local user. In that
            // case the held messages are cleared first, so the recovery starts a fresh queue.
            // Recover messages for other users are dropped and never held.
            if (messageBean.code == Contans.ROOM_RECOVER_MESSAGE)
            {
                RecoverBean recoverBean = JsonUtility.FromJson<RecoverBean>(messageBean.body);
                if (recoverBean.playerId != NetManager.Instance().userData.userid)
                {
                    return;
                }
                ResetMessagesHolder();
            }
            // Every accepted message, including a matching recover message, is held as the raw
            // string rather than the parsed bean.
            HoldAMessage(message);
        }
    }
}
