/*
 * Turns queued server messages into board animations, prompts and state changes, and rebuilds the
 * whole table from a recover snapshot. ReceiveAMessage parses the outer envelope, drops messages
 * older than the last accepted timestamp, and dispatches on the code: 202 tells the client who
 * acts next and what they must do, 203 replays an action one player has taken, and other codes
 * handle map setup, game over, recovery and early surrender. RecoverGameData applies a snapshot to
 * the board, calls RecoverPlayerData once per seat, and then re-enters the same prompt states that
 * 202 produces. The tutorial feeds a fixed snapshot through that same recovery path. These methods
 * share turnSeat, meSeat, timeStamp, gameInitState, actionState and usingCard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System;
using UnityEngine.SceneManagement;

namespace CatanIsland
{
    public partial class GameControl : AlvaraGameControl
    {
        //回放：掷骰后约3秒才按建筑分资源，下一条等分完再放
        public override float GetHistoryDuration()
        {
            // A fixed spacing in seconds between replayed messages; it is the same for every
            // message code.
            return 4;
        }

        /// <summary>
        /// Entry point for one server message. Every path must end in exactly one
        /// InvokeCompleteMessage(0) so the next queued message can run. For map setup (201) the
        /// call is deferred until the map animation finishes. Code 500 calls it only in a replay,
        /// which has no server; otherwise it hands off to NetManager.RecoverGame instead.
        /// </summary>
        public override void ReceiveAMessage(string message)
        {
            // The base class gets the raw text before any filtering here, so it sees even the
            // messages that are then dropped as stale.
            base.ReceiveAMessage(message);
            // Only the outer envelope is parsed with Unity's JsonUtility. Each body is a nested
            // JSON string that the matching case parses with LitJson's JsonMapper into its own
            // bean type.
            MessageBean messageBean = JsonUtility.FromJson<MessageBean>(message);
            // The comparison is strict, so a message with the same timestamp as the last accepted
            // one still runs. For example, after 1000 was accepted, 999 is dropped and completed
            // at once so the queue moves on, but another 1000 is handled.
            if (messageBean.timestamp < timeStamp)
            {//丢弃过期消息
                InvokeCompleteMessage(0);
                return;
            }
            else {
                // timeStamp only ever grows, because any lower value has already returned above.
                timeStamp = messageBean.timestamp;
            }
            switch (messageBean.code)
            {
                case 201:
                    MapBean mapBean = JsonMapper.ToObject<MapBean>(messageBean.body);
                    audioPlayer.playSound(sound_gameStart);
                    // The completion is passed in as ShowMap's callback, so the next queued
                    // message waits for the map to finish. RecoverGameData calls ShowMap with
                    // false and no callback instead.
                    ShowMap(mapBean, true, () =>
                    {
                        InvokeCompleteMessage(0);
                    });
                    break;
                case 202:
                    ServerPlayerActionBean serverPlayerActionBean = JsonMapper.ToObject<ServerPlayerActionBean>(messageBean.body);
                    // The countdown is taken from the server for every 202 action type, including
                    // types the inner switch does not handle.
                    timeNow = serverPlayerActionBean.leftTime;
                    switch (serverPlayerActionBean.actionType)
                    {
                        case 1://放置定居点
                            // Every prompt case follows the same steps: set turnSeat, refresh the
                            // highlight, then either prompt this client or show a waiting toast.
                            // The toast shows the seat as a 1-based number, so seat 0 appears as
                            // player 1.
                            turnSeat = serverPlayerActionBean.nextSeatNum;
                            HighlightPlayer();
                            if (serverPlayerActionBean.nextSeatNum == meSeat)
                            {
                                audioPlayer.playSound(sound_yourTurn);
                                ShowToastInfo("请点击放置建筑!");
                                // Board highlights are only turned on in Online mode. In replay
                                // mode the toast still appears, but no location becomes clickable.
                                if (GameSettingControl.Instance().mode == GameMode.Online)
                                {
                                    HighlightCanBuildsLocations(true);
                                }
                            }
                            else {
                                ShowToastInfo("等待" + (serverPlayerActionBean.nextSeatNum + 1) + "号玩家放置建筑");
                            }
                            break;
                        case 2://修建道路
                            turnSeat = serverPlayerActionBean.nextSeatNum;
                            HighlightPlayer();
                            if (serverPlayerActionBean.nextSeatNum == meSeat)
                            {
                                ShowToastInfo("请点击修建道路");
                                if (GameSettingControl.Instance().mode == GameMode.Online) {
                                    HighlightCanRoadLocations(true);
                                }
                            }
                            else {
                                ShowToastInfo("等待" + (serverPlayerActionBean.nextSeatNum + 1) + "号玩家修建道路");
                            }
                            break;
                        case 6://放置强盗
                            turnSeat = serverPlayerActionBean.nextSeatNum;
                            HighlightPlayer();
                            // This is the only prompt case that hides the previous toast before it
                            // shows its own.
                            toastView.SetActive(false);
                            if (serverPlayerActionBean.nextSeatNum == meSeat)
                            {
                                ShowToastInfo("请点击放置强盗");
                                if (GameSettingControl.Instance().mode == GameMode.Online)
                                {
                                    HighlightCanRobePices(true);
                                }
                            }
                            else {
                                ShowToastInfo("等待" + (serverPlayerActionBean.nextSeatNum + 1) + "号玩家放置强盗");
                            }
                            break;
                        case 7://掠夺玩家资源
                            turnSeat = serverPlayerActionBean.nextSeatNum;
                            HighlightPlayer();
                            if (serverPlayerActionBean.nextSeatNum == meSeat)
                            {
                                ShowToastInfo("选择一位玩家掠夺资源");
                                if (GameSettingControl.Instance().mode == GameMode.Online) {
                                    HighlightCanRobeBuilds(true);
                                }
                            }
                            else {
                                ShowToastInfo("等待" + (serverPlayerActionBean.nextSeatNum + 1) + "号玩家掠夺资源");
                            }
                            break;
                        case 12://下一位投骰子
                            // Setting gameInitState to 2 ends the setup phase. After that, the 203
                            // settlement case no longer hands out starting resources, because it
                            // checks gameInitState != 2.
                            gameInitState = 2;
                            turnSeat = serverPlayerActionBean.nextSeatNum;
                            HighlightPlayer();
                            if (serverPlayerActionBean.nextSeatNum == meSeat)
                            {
                                audioPlayer.playSound(sound_yourTurn);
                                ShowToastInfo("请投骰子");
                                if (GameSettingControl.Instance().mode == GameMode.Online) {
                                    // The local player's cards are enabled before the dice state,
                                    // so cards can be used at the start of this turn.
                                    playerControls[meSeat].ChangeCardStatus(true);
                                    ToDiceState();
                                }
                            }
                            else {
                                // When someone else is about to roll, leftover action state and
                                // the road-card counter from this client's turn are cleared, so
                                // neither carries into the other player's turn.
                                actionState = PlayerActionState.Idle;
                                roadCardNum = 0;
                                // A meSeat of -1 means this client holds no seat. That case, and
                                // any mode other than Online, gets the forbidden state instead of
                                // the other-player state. The check also keeps playerControls from
                                // being indexed with -1.
                                if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1) {
                                    ToOtherPlayerActionState();
                                }
                                else
                                {
                                    ToForbidActionState();
                                }
                                ShowToastInfo("等待" + (serverPlayerActionBean.nextSeatNum + 1) + "号玩家投骰子");
                            }
                            break;
						case 13://下一位选择丰收资源
                            turnSeat = serverPlayerActionBean.nextSeatNum;
                            HighlightPlayer();
                            if (serverPlayerActionBean.nextSeatNum == meSeat)
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Online) {
                                    chooseResourceControl.gameObject.SetActive(true);
                                    // The harvest prompt opens the shared choose panel with type 3
                                    // and a maximum of 2. The monopoly prompt below uses type 2
                                    // with a maximum of 1.
                                    chooseResourceControl.chooseType = 3;
                                    chooseResourceControl.chooseMax = 2;
                                    chooseResourceControl.PrepareView();
                                }
                            }
                            else {
                                ShowToastInfo("等待" + (serverPlayerActionBean.nextSeatNum + 1) + "号玩家选择丰收资源");
                            }
                            break;
                        case 14://下一位选择垄断资源
                            turnSeat = serverPlayerActionBean.nextSeatNum;
                            HighlightPlayer();
                            if (serverPlayerActionBean.nextSeatNum == meSeat)
                            {
                                if (GameSettingControl.Instance().mode == GameMode.Online) {
                                    chooseResourceControl.gameObject.SetActive(true);
                                    chooseResourceControl.chooseType = 2;
                                    chooseResourceControl.chooseMax = 1;
                                    chooseResourceControl.PrepareView();
                                }
                            }
                            else
                            {
                                ShowToastInfo("等待" + (serverPlayerActionBean.nextSeatNum + 1) + "号玩家选择垄断资源");
                            }
                            break;
                        case 15://去弃资源
                            // Unlike the other prompts, the discard prompt does not change
                            // turnSeat. Every client is shown the toast, and each seated Online
                            // client decides for itself whether it must discard.
                            ShowToastInfo("玩家弃资源");
                            if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1) {
                                CatanPlayerControl playerControl = playerControls[meSeat];
                                // Only a hand of more than 7 cards has to discard. The amount is
                                // half the hand, rounded down by integer division: 9 cards gives
                                // 4, and 8 cards also gives 4.
                                if (playerControl.ResourceCount > 7)
                                {
                                    // The use-cards button is turned off while the discard panel
                                    // is open.
                                    Btn_UseCards.interactable = false;
                                    chooseResourceControl.gameObject.SetActive(true);
                                    chooseResourceControl.chooseType = 1;
                                    chooseResourceControl.chooseMax = playerControl.ResourceCount / 2;
                                    chooseResourceControl.PrepareView();
                                }
                            }
                            break;
                        case 16://抽完卡了,游戏over
                            break;
                    }
                    // Exactly one completion covers every 202 action type, including 16 and any
                    // unhandled type, right after the prompt UI has been set up.
                    InvokeCompleteMessage(0);
                    break;
                case 203:
                    PlayerActionBean playerActionBean = JsonMapper.ToObject<PlayerActionBean>(messageBean.body);
                    // An echo of this user's own action in Online mode is normally completed and
                    // skipped here. Robbing, card-buying and dice echoes fall through to the
                    // action switch, and so do actions flagged as robot (hosted) play.
                    if (playerActionBean.playerId == NetManager.Instance().userData.userid && GameSettingControl.Instance().mode == GameMode.Online)
                    {
                        if (playerActionBean.isRobot)
                        {
                            // Robot actions do not return after this branch, so they still go on
                            // to play their animation in the switch below.
                            if (playerActionBean.hasPost)
                            {//无论是否托管数据已提交
                                // A resync is requested only when the held local action has the
                                // same type as the hosted action that was already posted.
                                if (actionBeanHold != null && playerActionBean.actionType == actionBeanHold.actionType) {
                                    //需要恢复游戏数据
                                    NetManager.Instance().RecoverGame();
                                }
                            }
                            else
                            {//托管且数据未提交
                                ToForbidActionState();//去除倒计时
                            }
                        }
                        else if (playerActionBean.actionType != ActionTypeNo.ROBE_MOVE_RESOURCE && playerActionBean.actionType != ActionTypeNo.BUY_CARD && playerActionBean.actionType != ActionTypeNo.DIO_DICE)
                        {//此时用户已连上房间
                            InvokeCompleteMessage(0);
                            return;
                        }
                    }
                    // Each case starts its animation with a callback and then breaks. The single
                    // completion after the switch therefore runs at once, without waiting for
                    // these animations to finish.
                    switch (playerActionBean.actionType)
                    {
                        case 1://放置定居点
                            toastView.SetActive(false);
                            CreateBuild(playerActionBean.seatNum, playerActionBean.position, 0, () =>
                            {
                                // During setup, placing a seat's second settlement pays one
                                // resource for each adjacent tile whose resourceType is not 0. For
                                // example, three adjacent tiles where one has type 0 give two
                                // resources. After setup (gameInitState 2), nothing is paid here.
                                if (gameInitState != 2 && playerControls[playerActionBean.seatNum].Builded1Num == 2)
                                {
                                    List<PiceCoontrol> availPices = new List<PiceCoontrol>();
                                    foreach (PiceCoontrol pice in buildControls[playerActionBean.position].piceCoontrols)
                                    {
                                        if (pice.resourceType != 0)
                                        {
                                            availPices.Add(pice);
                                        }
                                    }
                                    if (availPices.Count != 0)
                                    {
                                        for (int i = 0; i < availPices.Count; i++)
                                        {
                                            PiceCoontrol pice = availPices[i];
                                            // Each resource flies from its tile's screen position,
                                            // found by looking the tile up in the board-wide
                                            // piceCoontrols list.
                                            Vector3 piceScreenPoint = MainCamera.WorldToScreenPoint(piceCoontrols[piceCoontrols.IndexOf(pice)].transform.position);
                                            // Only the last resource gets a callback, and that
                                            // callback is empty. The earlier ones pass null.
                                            if (i == availPices.Count - 1)
                                            {
                                                // Starting resources go to turnSeat, not to the
                                                // seatNum carried in the action.
                                                SendResourceToPlayer(turnSeat, pice.resourceType, piceScreenPoint, 0, () =>
                                                {

                                                });
                                            }
                                            else
                                            {
                                                SendResourceToPlayer(turnSeat, pice.resourceType, piceScreenPoint, 0, null);
                                            }
                                        }
                                    }
                                }
                            });
                            break;
                        case 2://修建道路
                            toastView.SetActive(false);
                            // The road, city, trade and buy-card cases pass empty callbacks, so
                            // nothing happens after those animations end.
                            CreateRoad(playerActionBean.seatNum, playerActionBean.position, 0, (isUseCardEnd) => {

                            });
                            break;
                        case 3://修建城市
                            toastView.SetActive(false);
                            LevelUpBuild(playerActionBean.seatNum, playerActionBean.position, 0, () => {

                            });
                            break;
                        case 4://购买资源
                            toastView.SetActive(false);
                            // Only the first entry of resource is passed as the resource being
                            // bought, together with the castoff list.
                            PlayerBuyResource(playerActionBean.seatNum, playerActionBean.resource[0], playerActionBean.castoff, () => {

                            });
                            break;
                        case 5://配送卡
                            toastView.SetActive(false);
                            break;
                        case 6://强盗
                            toastView.SetActive(false);
                            // The robber is moved with animation. If no building next to the new
                            // tile can be robbed, the turn resumes right away: the card image is
                            // removed, the dice are hidden, and the active local player returns to
                            // the action state. If a building can be robbed, the board waits for
                            // the 7 (rob) prompt instead.
                            PutRobber(playerActionBean.position, true, () => {
                                if (ComputeCanRobeBuilds(playerActionBean.position).Count == 0)
                                {
                                    if (usingCard != null)
                                    {
                                        Destroy(usingCard);
                                    }
                                    dice1.gameObject.SetActive(false);
                                    dice2.gameObject.SetActive(false);
                                    if (GameSettingControl.Instance().mode == GameMode.Online && turnSeat == meSeat)
                                    {
                                        ToActionState();
                                    }                                    
                                }
                            });
                            break;
                        case 7://从玩家手中获取资源
                            toastView.SetActive(false);
                            // The extra toast appears only on the client whose seat was robbed.
                            // The steal animation plays on every client.
                            if (playerActionBean.robPlayerSeat == meSeat)
                            {
                                ShowToast("你被抢劫了!");
                            }
                            // The completion steps after the steal match the no-victim path of the
                            // robber case.
                            GetResourceFromPlayer(playerActionBean.seatNum, playerActionBean.robPlayerSeat, playerActionBean.resource[0], 0, () => {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                                dice1.gameObject.SetActive(false);
                                dice2.gameObject.SetActive(false);
                                if (GameSettingControl.Instance().mode == GameMode.Online && turnSeat == meSeat)
                                {
                                    ToActionState();
                                }
                            });
                            break;
                        case 8://购买卡
                            toastView.SetActive(false);
                            PlayerBuyCard(playerActionBean.seatNum, playerActionBean.cardIndex, () => {
                                
                            });
                            break;
                        case 9://使用卡
                            toastView.SetActive(false);
                            UseCard(playerActionBean.seatNum, playerActionBean.cardIndex, () => {
                                
                            });
                            break;
                        case 11://投骰子
                            toastView.SetActive(false);
                            // isDicing means the dice are already spinning on this client. In that
                            // case it waits 1.5 s and then shows the result. Otherwise it plays
                            // the dicing animation first, and the button is locked for this
                            // client's own roll.
                            if (isDicing)
                            {
                                DOTween.Sequence().AppendInterval(1.5f).onComplete = () => {
                                    ShowPlayerDiceNum(playerActionBean.seatNum, playerActionBean.dices,()=> {
                                        // The two dice are summed. A 7 pays out nothing; it only
                                        // shows a waiting toast if another seat holds more than 7
                                        // cards, and the discard flow is driven by later messages.
                                        // Any other sum pays out through SendResourcesAfterDice.
                                        // For example, 3+4=7 pays nothing, while 2+6=8 pays the
                                        // tiles numbered 8.
                                        int diceNum = playerActionBean.dices[0] + playerActionBean.dices[1];
                                        if (diceNum == 7)//7点检测1
                                        {
                                            for (int i = 0; i < playerControls.Count; i++)
                                            {
                                                // The toast is shown once for each qualifying seat,
                                                // always with the same text. The local seat is left
                                                // out because it gets its own discard panel.
                                                if (playerControls[i].ResourceCount > 7 && i != meSeat)
                                                {
                                                    ShowToastInfo("等待其他玩家弃资源");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The dice stay visible until the payout animation
                                            // finishes. Only then is the active local player
                                            // handed back to the action state.
                                            SendResourcesAfterDice(diceNum, () => {
                                                dice1.gameObject.SetActive(false);
                                                dice2.gameObject.SetActive(false);
                                                if (GameSettingControl.Instance().mode == GameMode.Online && turnSeat == meSeat)
                                                {
                                                    ToActionState();
                                                }
                                            });
                                        }
                                    });
                                };
                            }
                            else
                            {//自己的回调中解锁
                                if (playerActionBean.seatNum == meSeat) {
                                    // The dice button is turned off for the roller's own client.
                                    // Per the existing note, it is unlocked again in this client's
                                    // own callback.
                                    Btn_Dice.interactable = false;
                                }
                                // The second argument is the dicing animation time passed to
                                // ShowPlayerDicing.
                                ShowPlayerDicing(playerActionBean.seatNum, 1, () =>
                                {
                                    ShowPlayerDiceNum(playerActionBean.seatNum, playerActionBean.dices,()=> {
                                        int diceNum = playerActionBean.dices[0] + playerActionBean.dices[1];
                                        if (diceNum == 7)//7点检测1
                                        {
                                            for (int i = 0; i < playerControls.Count; i++)
                                            {
                                                if (playerControls[i].ResourceCount > 7 && i!=meSeat)
                                                {
                                                    ShowToastInfo("等待其他玩家弃资源");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            SendResourcesAfterDice(diceNum, () => {
                                                dice1.gameObject.SetActive(false);
                                                dice2.gameObject.SetActive(false);
                                                if (GameSettingControl.Instance().mode == GameMode.Online && turnSeat == meSeat)
                                                {
                                                    ToActionState();
                                                }
                                            });
                                        }
                                    });
                                });
                            }
                            break;
                        case 13://丰收卡
                            toastView.SetActive(false);
                            // Harvest resources fly from the screen point of the world origin,
                            // each delayed by 0.1 s times its index. Two resources start at 0 s
                            // and 0.1 s.
                            for (int i = 0; i < playerActionBean.resource.Count; i++)
                            {
                                int resourceIndex = playerActionBean.resource[i];
                                // Only the last resource gets a completion. That completion
                                // removes the card image and returns the active local player to
                                // the action state.
                                if (i == playerActionBean.resource.Count - 1)
                                {
                                    SendResourceToPlayer(playerActionBean.seatNum, resourceIndex, Camera.main.WorldToScreenPoint(Vector3.zero), (i*0.1f), () => {
                                        if (usingCard != null)
                                        {
                                            Destroy(usingCard);
                                        }
                                        if (GameSettingControl.Instance().mode == GameMode.Online && turnSeat == meSeat)
                                        {
                                            ToActionState();
                                        }
                                    });
                                }
                                else
                                {
                                    SendResourceToPlayer(playerActionBean.seatNum, resourceIndex, Camera.main.WorldToScreenPoint(Vector3.zero), (i * 0.1f), null);
                                }
                            }
                            break;
                        case 14://垄断卡
                            toastView.SetActive(false);
                            // With an empty resource list, only the card image is removed. The
                            // action state is not restored on this path.
                            if (playerActionBean.resource.Count > 0)
                            {
                                PlayerLDResources(playerActionBean.seatNum, playerActionBean.resource[0], () => {
                                    if (usingCard != null)
                                    {
                                        Destroy(usingCard);
                                    }
                                    if (GameSettingControl.Instance().mode == GameMode.Online && turnSeat == meSeat)
                                    {
                                        ToActionState();
                                    }
                                });
                            }
                            else
                            {
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                            }
                            break;
                        case 15://去弃资源
                            // Discards are applied directly from the castoff list, with no
                            // callback.
                            ThePlayerDropResources(playerActionBean.seatNum, playerActionBean.castoff);
                            break;
                    }
                    InvokeCompleteMessage(0);
                    break;
                case 206:
                    GameOverBean gameOverBean = JsonMapper.ToObject<GameOverBean>(messageBean.body);
                    // Codes 206 and 207 are handled the same way: both parse a GameOverBean and
                    // show the end screen.
                    ShowGameOver(gameOverBean);
                    InvokeCompleteMessage(0);
                    break;
                case 207://强制结束游戏
                    GameOverBean gameOverBean207 = JsonMapper.ToObject<GameOverBean>(messageBean.body);
                    ShowGameOver(gameOverBean207);
                    InvokeCompleteMessage(0);
                    break;
                case Contans.ROOM_RECOVER_MESSAGE:
                    RecoverBean recoverBean = JsonMapper.ToObject<RecoverBean>(messageBean.body);
                    // A recover can arrive mid-game: the snapshot goes onto a reset board and seats.
                    ResetSingleGame();
                    // Players are refreshed after the reset and before the snapshot is applied,
                    // because RecoverPlayerData indexes playerControls by seat and adds counts
                    // onto whatever each control already holds.
                    RefreshOnlineGamePlayers();
                    RecoverGameData(recoverBean);
                    InvokeCompleteMessage(0);
                    break;
                case 500://玩家游戏中心没返回游戏
                    if (GameSettingControl.Instance().mode == GameMode.History)
                    {//回放没有服务器可恢复
                        InvokeCompleteMessage(0);
                        break;
                    }
                    // In Online mode this case starts a recover and does not call
                    // InvokeCompleteMessage itself.
                    NetManager.Instance().RecoverGame();
                    break;
                case 400:
                    SurrenderBean surrenderBean = JsonMapper.ToObject<SurrenderBean>(messageBean.body);
                    // Only the user who tried to surrender sees the wait. leftTime is in seconds
                    // and is split into hours, minutes and seconds, leaving out any zero part. For
                    // example, 3725 gives 1 hour 2 minutes 5 seconds, and 3600 gives just 1 hour.
                    if (surrenderBean.playerId == NetManager.Instance().userData.userid)
                    {
                        // infoStr starts as null. C# string concatenation treats null as empty, so
                        // a leftTime of 0 leaves only the suffix text.
                        string infoStr = null;
                        int leftTimeT = surrenderBean.leftTime;
                        int hour = leftTimeT / 3600;
                        if (hour > 0) {
                            infoStr += hour + "小时";
                            leftTimeT = leftTimeT % 3600;
                        }
                        int minute = leftTimeT / 60;
                        if (minute > 0) {
                            infoStr += minute + "分";
                            leftTimeT = leftTimeT % 60;
                        }
                        int second = leftTimeT;
                        if (second > 0) {
                            infoStr += second + "秒";
                        }
                        ShowToast(infoStr + "后才允许认输");
                    }
                    InvokeCompleteMessage(0);
                    break;
                default:
                    // Unknown codes are completed without any other effect, so they never stall
                    // the queue.
                    InvokeCompleteMessage(0);
                    break;
            }
        }

        /// <summary>
        /// Applies a full snapshot in a fixed order: flag holders and the card count, then the map
        /// and robber without animation, then every seat's pieces, then the flag positions and any
        /// card in use. Finally it restores the prompt state for recoverBean.actionType, much like
        /// a 202 message. Unlike the 202 prompts, these highlights do not check Online mode.
        /// </summary>
        private void RecoverGameData(RecoverBean recoverBean)
        {
            // A value of -1 in either flag seat means nobody holds that flag, and the flag is then
            // left as it is below.
            roadLongestSeat = recoverBean.longestRoadSeatNum;
            riderSeat = recoverBean.mostRiderSeatNum;
            CardsNum.text = "" + recoverBean.cardsNum;
            // A MapBean is built with only resourceAndIndex set, so that ShowMap can lay out the
            // tiles from the snapshot's hexagon list.
            MapBean map = new MapBean();
            map.resourceAndIndex = recoverBean.hexagonInfo;
            ShowMap(map, false, null);
            RobberPosition = recoverBean.robberStay;
            PutRobber(RobberPosition, false, null);

            // This is set to 2 before the seats are restored, because RecoverPlayerData can only
            // lower it to 0 for a seat that is still in setup.
            gameInitState = 2;
            foreach (PlayerBean playerBean in recoverBean.playerTableInfos)
            {
                RecoverPlayerData(playerBean);
            }
            if (roadLongestSeat != -1)
            {
                RoadFlag.SetActive(true);
                // Each flag is moved onto the holding seat's own flag anchor.
                RoadFlag.transform.position = playerControls[roadLongestSeat].roadFlag.transform.position;
            }
            if (riderSeat != -1)
            {
                RiderFlag.SetActive(true);
                RiderFlag.transform.position = playerControls[riderSeat].riderFlag.transform.position;
            }
            // A currentCardNo above 0 means a development card is still in play. Card 1 also
            // restores the road-card action state. The sprite index is currentCardNo minus 1, so
            // card 1 uses CardImgs[0].
            if (recoverBean.currentCardNo > 0)
            {//正在使用卡
                if (recoverBean.currentCardNo == 1) {
                    actionState = PlayerActionState.RoadCard;
                }
                usingCard = Instantiate(Prefab_UseCard);
                usingCard.GetComponent<Image>().sprite = CardImgs[recoverBean.currentCardNo - 1];
                usingCard.transform.SetParent(layer_adder.transform, false);
                // The card image is placed 20 units to the right of the current seat's dice
                // anchor.
                usingCard.transform.position = playerControls[recoverBean.currentSeatNum].dices.position + new Vector3(20, 0, 0);
            }
            // The countdown is restored before the prompt switch, just as 202 sets it before its
            // own switch.
            timeNow = recoverBean.leftTime;
            switch (recoverBean.actionType)
            {
                case 1://此时在建造第一阶段,放置定居点
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    // Unlike 202, the recovered prompts highlight the board for the local player
                    // in any mode.
                    if (turnSeat == meSeat)
                    {
                        audioPlayer.playSound(sound_yourTurn);
                        HighlightCanBuildsLocations(true);
                        ShowToastInfo("请点击放置建筑!");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家放置建筑");
                    }
                    break;
                case 2://修建道路
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        HighlightCanRoadLocations(true);
                        ShowToastInfo("请点击修建道路");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家修建道路");
                    }
                    break;
                case 6://放置强盗
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        HighlightCanRobePices(true);
                        ShowToastInfo("请点击放置强盗");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家放置强盗");
                    }
                    break;
                case 7://掠夺玩家资源
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        HighlightCanRobeBuilds(true);
                        ShowToastInfo("选择一位玩家掠夺资源");
                    }
                    else
                    {
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家掠夺资源");
                    }
                    break;
                case 12:
                    gameInitState = 2;
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        audioPlayer.playSound(sound_yourTurn);
                        // Restoring a roll prompt enables this seat's cards and the dice, in the
                        // same order as the 202 roll prompt.
                        playerControls[meSeat].ChangeCardStatus(true);
                        ToDiceState();
                        ShowToastInfo("请投骰子");
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1)
                        {
                            ToOtherPlayerActionState();
                        }
                        else
                        {
                            ToForbidActionState();
                        }
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家投骰子");
                    }
                    break;
                case 13:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        // A recovered harvest or monopoly choice first puts the local player into
                        // the forbidden state, and then opens the choose panel with the same type
                        // and maximum values the 202 prompts use.
                        ToForbidActionState();
                        chooseResourceControl.gameObject.SetActive(true);
                        chooseResourceControl.chooseType = 3;
                        chooseResourceControl.chooseMax = 2;
                        chooseResourceControl.PrepareView();
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1) {
                            ToOtherPlayerActionState();
                        } else
                        {
                            ToForbidActionState();
                        }
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家选择丰收资源");
                    }
                    break;
                case 14:
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    if (turnSeat == meSeat)
                    {
                        ToForbidActionState();
                        chooseResourceControl.gameObject.SetActive(true);
                        chooseResourceControl.chooseType = 2;
                        chooseResourceControl.chooseMax = 1;
                        chooseResourceControl.PrepareView();
                    }
                    else
                    {
                        if (GameSettingControl.Instance().mode == GameMode.Online && meSeat != -1) {
                            ToOtherPlayerActionState();
                        } else
                        {
                            ToForbidActionState();
                        }
                        ShowToastInfo("等待" + (turnSeat + 1) + "号玩家选择垄断资源");
                    }
                    break;
                case 15:
                    // Unlike the 202 discard prompt, recovery also sets turnSeat. The discard
                    // check runs whenever the client holds a seat, without checking the mode.
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    ShowToastInfo("玩家弃资源");
                    if (meSeat != -1) {
                        CatanPlayerControl playerControl = playerControls[meSeat];
                        if (playerControl.ResourceCount > 7)
                        {
                            Btn_UseCards.interactable = false;
                            chooseResourceControl.gameObject.SetActive(true);
                            chooseResourceControl.chooseType = 1;
                            chooseResourceControl.chooseMax = playerControl.ResourceCount / 2;
                            chooseResourceControl.PrepareView();
                        }
                    }
                    break;
                case 16://抽完卡了,游戏over
                    turnSeat = recoverBean.currentSeatNum;
                    HighlightPlayer();
                    // For code 16, only the local current player is returned to the action state.
                    // Everyone else just sees the highlight change.
                    if (turnSeat == meSeat)
                    {
                        ToActionState();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 恢复玩家数据
        /// </summary>
        /// <param name="playerBean"></param>
        private void RecoverPlayerData(PlayerBean playerBean)
        {
            // Adds one seat's snapshot onto its existing control: resource counts, score, road
            // length, knights and cards, then settlements, cities and roads with their prefabs,
            // and finally the setup-phase check.
            CatanPlayerControl controlPlayer = playerControls[playerBean.seatNum];
            if (playerBean.resource != null)
            {
                foreach (int resourceIndex in playerBean.resource)
                {
                    // Resource codes 1 to 5 map to wood, brick, sheep, rice and stone, and any
                    // other code is ignored. The counts are added, not assigned: [1,1,3] adds 2
                    // wood and 1 sheep.
                    switch (resourceIndex)
                    {
                        case 1:
                            controlPlayer.wood++;
                            break;
                        case 2:
                            controlPlayer.brick++;
                            break;
                        case 3:
                            controlPlayer.sheep++;
                            break;
                        case 4:
                            controlPlayer.rice++;
                            break;
                        case 5:
                            controlPlayer.stone++;
                            break;
                    }
                }
            }
            controlPlayer.score = playerBean.score;
            controlPlayer.roadLength = playerBean.roadLength;
            controlPlayer.riderNum = playerBean.useKnight;
            if (playerBean.cards != null)
            {
                // The card list is replaced only when the snapshot has one. A null leaves the
                // previous cards as they were.
                controlPlayer.cards = playerBean.cards;
            }
            if (playerBean.village != null)
            {
                foreach (int position in playerBean.village)
                {
                    BuildControl buildControl = buildControls[position];
                    // A snapshot position is used directly as the index into buildControls, and
                    // level 1 marks a settlement.
                    buildControl.level = 1;
                    buildControl.playerSeat = playerBean.seatNum;
                    playerControls[playerBean.seatNum].Builded1Num += 1;

                    // buildControls.IndexOf(buildControl) finds the same control at position, and
                    // that index is passed to the port check.
                    JudgePlayerReachPort(controlPlayer, buildControls.IndexOf(buildControl));
                    Instantiate(Prefabs_Build1[playerBean.seatNum])
                        .transform.SetParent(buildControl.transform, false);
                }
                if (playerBean.seatNum == meSeat)
                {
                    // This shows how many settlements are left out of 5. For example, 2 placed
                    // shows 3. Cities below use 4 and roads use 15.
                    text_build1Num.text = "" + (5 - playerBean.village.Count);
                }
            }
            if (playerBean.cities != null)
            {
                foreach (int position in playerBean.cities)
                {
                    BuildControl buildControl = buildControls[position];
                    buildControl.level = 2;
                    buildControl.playerSeat = playerBean.seatNum;
                    playerControls[playerBean.seatNum].Builded2Num += 1;

                    JudgePlayerReachPort(controlPlayer, buildControls.IndexOf(buildControl));
                    Instantiate(Prefabs_Build2[playerBean.seatNum])
                        .transform.SetParent(buildControl.transform, false);
                }
                if (playerBean.seatNum == meSeat)
                {
                    text_build2Num.text = "" + (4 - playerBean.cities.Count);
                }
            }
            if (playerBean.road != null)
            {
                foreach (int position in playerBean.road)
                {
                    RoadControl roadControl = roadControls[position];
                    roadControl.playerSeat = playerBean.seatNum;
                    controlPlayer.RoadedNum += 1;
                    controlPlayer.buildedRoadsList.Add(roadControl);
                    GameObject obj = Instantiate(Prefabs_Road[playerBean.seatNum]);
                    obj.transform.SetParent(roadControl.transform, false);
                    float angle = roadControl.rotateAngle;
                    // Each road piece is turned about the z axis by its slot's rotateAngle.
                    obj.transform.eulerAngles = new Vector3(0, 0, angle);
                }
                if (playerBean.seatNum == meSeat)
                {
                    text_roadNum.text = "" + (15 - playerBean.road.Count);
                }
            }
            // A seat that has fewer than 2 roads and fewer than 2 buildings is treated as still in
            // setup. Because only 0 is ever written here, one such seat is enough to keep the
            // whole game in setup after the loop. For example, 1 settlement and 1 road gives 0.
            if (controlPlayer.RoadedNum < 2 && controlPlayer.Builded1Num + controlPlayer.Builded2Num < 2)
            {
                gameInitState = 0;
            }
            RefreshPlayerInfo(playerBean.seatNum);
        }

        /// <summary>
        /// Starts the tutorial. It records the start time, stores one fixed recover snapshot as
        /// JSON, shows the guide view, sets up the players, installs a fixed development-card list,
        /// and then opens page 0.
        /// </summary>
        private void ShowGuide() {
            dateStart = DateTime.Now;
            guideDatas = new string[] { "{\"playerId\":0,\"seatNum\":0,\"currentPlayerId\":-1000,\"currentSeatNum\":0,\"actionType\":12,\"currentCardNo\":0,\"leftTime\":0,\"robberStay\":0,\"roadCardNum\":0,\"hexagonInfo\":[{\"hexagonIndex\":0,\"hexagonResource\":1,\"diceResourceNum\":5},{\"hexagonIndex\":1,\"hexagonResource\":4,\"diceResourceNum\":10},{\"hexagonIndex\":2,\"hexagonResource\":3,\"diceResourceNum\":8},{\"hexagonIndex\":3,\"hexagonResource\":5,\"diceResourceNum\":2},{\"hexagonIndex\":4,\"hexagonResource\":2,\"diceResourceNum\":9},{\"hexagonIndex\":5,\"hexagonResource\":5,\"diceResourceNum\":11},{\"hexagonIndex\":6,\"hexagonResource\":1,\"diceResourceNum\":4},{\"hexagonIndex\":7,\"hexagonResource\":4,\"diceResourceNum\":6},{\"hexagonIndex\":8,\"hexagonResource\":3,\"diceResourceNum\":4},{\"hexagonIndex\":9,\"hexagonResource\":0,\"diceResourceNum\":0},{\"hexagonIndex\":10,\"hexagonResource\":4,\"diceResourceNum\":3},{\"hexagonIndex\":11,\"hexagonResource\":5,\"diceResourceNum\":11},{\"hexagonIndex\":12,\"hexagonResource\":1,\"diceResourceNum\":3},{\"hexagonIndex\":13,\"hexagonResource\":4,\"diceResourceNum\":5},{\"hexagonIndex\":14,\"hexagonResource\":2,\"diceResourceNum\":6},{\"hexagonIndex\":15,\"hexagonResource\":3,\"diceResourceNum\":12},{\"hexagonIndex\":16,\"hexagonResource\":2,\"diceResourceNum\":8},{\"hexagonIndex\":17,\"hexagonResource\":3,\"diceResourceNum\":10},{\"hexagonIndex\":18,\"hexagonResource\":1,\"diceResourceNum\":9}],\"playerTableInfos\":[{\"isvip\":false,\"isonline\":false,\"playerId\":-1000,\"nickname\":null,\"iconurl\":null,\"seatNum\":0,\"score\":5,\"roadLength\":3,\"useKnight\":0,\"road\":[24,34,50,56,57],\"resource\":[1,1,3,3,4,4,5,5,5,5],\"cards\":null,\"village\":[39],\"cities\":[16,40],\"reachPorts\":null},{\"isvip\":false,\"isonline\":false,\"playerId\":1,\"nickname\":null,\"iconurl\":null,\"seatNum\":1,\"score\":6,\"roadLength\":4,\"useKnight\":0,\"road\":[14,15,21,30],\"resource\":[1,1,3,3,5,5],\"cards\":null,\"village\":null,\"cities\":[13,14,25],\"reachPorts\":null},{\"isvip\":false,\"isonline\":false,\"playerId\":2,\"nickname\":null,\"iconurl\":null,\"seatNum\":2,\"score\":4,\"roadLength\":3,\"useKnight\":0,\"road\":[11,65,71],\"resource\":[1,1,3,5],\"cards\":null,\"village\":[12,46],\"cities\":[53],\"reachPorts\":null}],\"cardsNum\":25,\"longestRoadSeatNum\":-1,\"mostRiderSeatNum\":-1}" };
            this.guideView.SetActive(true);
            SetUpPlayers(0);
            gameCards = new List<int>{ 5,6,7,8,9,1,1,2,2,2,2,2,2,2,2,2,2,2,2,2,2,3,3,4,4};
            // The snapshot's actionType is 12, so applying it leaves seat 0 at the roll prompt.
            ShowGuidePage(0);
        }
        /// <summary>
        /// The page number is stored in guideIndex, but the snapshot applied is always
        /// guideDatas[0], whatever the page. Each call starts again from step 0 and shows that step
        /// at once.
        /// </summary>
        private void ShowGuidePage(int page) {
            guideIndex = page;
            RecoverBean recoverBean = JsonMapper.ToObject<RecoverBean>(guideDatas[0]);
            RecoverGameData(recoverBean);
            guideStep = 0;
            ShowNextStepInPage();
        }
        /// <summary>
        /// Each call activates one guide child and then advances the step. Step 6 shows child 4
        /// again, and step 7 shows child 6. From step 8 on, only the counter advances. Children
        /// turned on earlier are never turned off here.
        /// </summary>
        private void ShowNextStepInPage()
        {
            switch (guideStep) {
                case 0:
                    guideView.transform.GetChild(0).gameObject.SetActive(true);
                    break;
                case 1:
                    guideView.transform.GetChild(1).gameObject.SetActive(true);
                    break;
                case 2:
                    guideView.transform.GetChild(2).gameObject.SetActive(true);
                    break;
                case 3:
                    guideView.transform.GetChild(3).gameObject.SetActive(true);
                    break;
                case 4:
                    guideView.transform.GetChild(4).gameObject.SetActive(true);
                    break;
                case 5:
                    guideView.transform.GetChild(5).gameObject.SetActive(true);
                    break;
                case 6:
                    guideView.transform.GetChild(4).gameObject.SetActive(true);
                    break;
                case 7:
                    guideView.transform.GetChild(6).gameObject.SetActive(true);
                    break;
            }
            guideStep += 1;
        }

        /// <summary>
        /// 刷新喇叭状态
        /// </summary>
        private void RefreshSpeakerStatus() {
            // This returns early when the seat controls have not been created yet.
            if (playerControls == null) {
                return;
            }
            List<RoomMemberData> roomMemberDataList = NetManager.Instance().userData.roomMemberDataList;
            // Every seat is compared with every room member by user id. A seat with no matching
            // member keeps whatever icon state it already had.
            foreach (CatanPlayerControl controlPlayer in playerControls) {
                foreach (RoomMemberData roomMemberData in roomMemberDataList) {
                    if (roomMemberData.userid == controlPlayer.playerId) {
                        controlPlayer.speakIcon.SetActive(roomMemberData.speakStatus);
                    }
                }
            }
        }
    }
}
