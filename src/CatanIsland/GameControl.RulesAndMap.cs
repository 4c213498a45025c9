/*
 * Applies the board rules and draws the map for the game controller. It checks whether a road may
 * be placed and whether roads, settlements, city upgrades and cards may be bought, finds trade
 * rates from reached ports, searches for the longest road and moves its award flag, draws the map,
 * highlights the turn, resets the table and marks clickable targets for building, roads, upgrades
 * and the robber. Placement checks read playerSeat on RoadControl and BuildControl, where -1 means
 * unowned, and CreateRoad writes that ownership before its animations start. Longest road comes
 * from a depth-first walk over each road's left and right neighbour lists, and the flag logic
 * compares all players and adjusts scores by 2. Asynchronous steps chain through DOTween
 * completion callbacks, so callers continue inside the Action they pass rather than after the call
 * returns.
 */
using System;
using System.Collections.Generic;
using LitJson;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


using DG.Tweening;
using UnityEngine.Advertisements;

namespace CatanIsland
{
    //游戏总控制器
    public partial class GameControl : AlvaraGameControl
    {




        /* 计算在指定位置上，设置一个道路，该玩家是否可以拥有当前道路 */
        public bool JudgeCanRoad(int playerSeat, RoadControl roadControl)
        {
            // 若当前位置的道路已经被占领，则返回false
            if (roadControl.playerSeat != -1)
            {
                return false;
            }
            // playerSeat indexes playerControls directly, so it must be a valid seat number.
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // 若是当前玩家为一局游戏中的开局2轮操作，且已经拥有1条道路
            if (gameInitState != 2 && playerControl.RoadedNum == 1)
            {
                // 判断该条道路的左边房屋是否属于当前玩家
                if (roadControl.leftBuildControl.playerSeat == playerSeat)
                {
                    // 且该操作位置的建筑左侧道路未被占領
                    bool theRoadIsNotCostom = true;
                    // A build qualifies only when none of its roads belong to anyone. That picks
                    // out a settlement of this player that still has no road, so the opening's
                    // second road must touch the bare settlement rather than the one that already
                    // has a road.
                    foreach (RoadControl roadControl1 in roadControl.leftBuildControl.roadControls)
                    {
                        if (roadControl1.playerSeat != -1)
                        {
                            theRoadIsNotCostom = false;
                            break;
                        }
                    }
                    if (theRoadIsNotCostom)
                    {
                        return true;
                    }
                }
                // 判断该条道路的右边房屋是否属于当前玩家
                if (roadControl.rightBuildControl.playerSeat == playerSeat)
                {
                    // 且该操作位置的建筑右侧侧道路未被占領
                    bool theRoadIsNotCostom = true;
                    foreach (RoadControl roadControl1 in roadControl.rightBuildControl.roadControls)
                    {
                        if (roadControl1.playerSeat != -1)
                        {
                            theRoadIsNotCostom = false;
                            break;
                        }
                    }
                    if (theRoadIsNotCostom)
                    {
                        return true;
                    }
                }
                // In this opening case, failing both ends rules the spot out even when it would
                // join the player's existing road. With zero roads placed, the general rule below
                // applies instead, so a first road may go beside any of the player's builds.
                return false;
            }

            // 在除开局的2，3轮以外的时间段，判断该操作位置与玩家属于已有的位置是否可以连连起来
            // 若是当前操作位置的道路的左右建筑属于玩家本人，则可以放置
            if (roadControl.leftBuildControl.playerSeat == playerSeat || roadControl.rightBuildControl.playerSeat == playerSeat)
            {
                // Outside that opening case, touching one of the player's own builds at either end
                // is enough, without any link to an owned road.
                return true;
            }
            // 判断左侧的5根道路是否存在被当前玩家占领的情况
            foreach (RoadControl roadControl1 in roadControl.leftRoadControls)
            {
                // Linking through one of the player's roads at this end needs the junction build
                // to be empty or the player's own. A rival's build there cuts the link, so a road
                // meeting the player's road at a rival settlement is rejected through that end.
                if (roadControl1.playerSeat == playerSeat)
                {
                    // 且当前还没有被其他玩家的房屋所占据
                    if (roadControl.leftBuildControl.playerSeat == -1 || roadControl.leftBuildControl.playerSeat == playerSeat)
                    {
                        return true;
                    }
                }
            }
            // 判断右侧的5根道路是否存在被当前玩家占领的情况
            foreach (RoadControl roadControl1 in roadControl.rightRoadControls)
            {
                if (roadControl1.playerSeat == playerSeat)
                {
                    // 且当前还没有被其他玩家的房屋所占据
                    if (roadControl.rightBuildControl.playerSeat == -1 || roadControl.rightBuildControl.playerSeat == playerSeat)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /* 判断该玩家是否可以购买一根道路 */
        public bool JudgeCanBuyRoad(int playerSeat)
        {
            // The cap is 15 roads: at RoadedNum 15 this fails even with resources. ResetSingleGame
            // shows the same 15 in text_roadNum.
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // 该玩家已拥有15条道路
            if (playerControl.RoadedNum > 14)
            {
                return false;
            }
            // 木材和砖块的数量同时大于0
            if (playerControl.wood > 0 && playerControl.brick > 0)
            {
                // One wood and one brick are enough to pass; this check only reads the counts and
                // deducts nothing.
                return true;
            }
            return false;
        }

        /* 判断该玩家是否可以购买一个房屋 */
        public bool JudgeCanBuyBuild(int playerSeat)
        {
            // Settlements cap at 5 counted by Builded1Num, matching the 5 that ResetSingleGame
            // shows in text_build1Num.
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // 该玩家已拥有5个房屋
            if (playerControl.Builded1Num > 4)
            {
                return false;
            }
            // 木材、砖块、羊毛和麦子的数量同时大于0
            if (playerControl.wood > 0 && playerControl.brick > 0 && playerControl.sheep > 0 && playerControl.rice > 0)
            {
                return true;
            }
            return false;
        }

        /* 判断该玩家是否可以将一个房屋升级为城市 */
        public bool JudgeCanBuyLevelUpBuild(int playerSeat)
        {
            // Cities cap at 4, so Builded2Num 4 fails, matching the reset display. An upgrade also
            // needs at least one level-1 build to exist.
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // 该玩家已将4个房屋升级为城市
            if (playerControl.Builded2Num > 3)
            {
                return false;
            }
            // 该玩家目前没有房屋，直接放回Flase
            if (playerControl.Builded1Num == 0)
            {
                return false;
            }
            // 麦子和矿石的数量分别大于1和2
            if (playerControl.rice > 1 && playerControl.stone > 2)
            {
                // rice > 1 and stone > 2 mean at least 2 grain and 3 ore.
                return true;
            }
            return false;
        }

        /* 判断该玩家是否可以购买一张卡片 */
        public bool JudgeCanBuyCard(int playerSeat)
        {
            // 卡牌库存为0的情况
            if (int.Parse(CardsNum.text) == 0)
            {
                // The deck size is read back from the CardsNum label text, which ResetSingleGame
                // sets to 25. The label must hold a plain integer or int.Parse throws.
                return false;
            }
            CatanPlayerControl playerControl = playerControls[playerSeat];
            // 羊毛、麦子和矿石的数量同时大于0
            if (playerControl.sheep > 0 && playerControl.rice > 0 && playerControl.stone > 0)
            {
                return true;
            }

            return false;
        }

        /* 判断该玩家是否可以使用一张卡 */
        public bool JudgeCanUseCard(int playerSeat)
        {
            return false;
        }

        /* 判断在游戏中兑换某资源，应该支付的量 */
        public int JudgeBuyResourcePayNum(int playerSeat, int resourceType)
        {
            // Returns how many of the given resource the player pays for one of another, or -1
            // when no rate open to them is affordable. resourceType 1 to 5 follows the port codes
            // that JudgePlayerReachPort adds; any other value falls through to -1.
            CatanPlayerControl playerControl = playerControls[playerSeat];
            switch (resourceType)
            {
                // A matching single-resource port outranks the generic port 6. With reachPorts
                // holding 1 and 6 and wood 2, this returns 2. With only 6 and wood 3 it returns 3.
                // With no port and wood 3 it returns -1, because 4 are needed.
                case 1:
                    // 拥有木材港
                    if (playerControl.reachPorts.Contains(1))
                    {
                        if (playerControl.wood > 1)
                        {
                            return 2;
                        }
                    }
                    // 拥有商品港
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.wood > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.wood > 3)
                    {
                        return 4;
                    }
                    // Having a matching port but too few units breaks out to -1 without trying
                    // higher rates, which would need even more units.
                    break;
                case 2:
                    // 拥有砖块港
                    if (playerControl.reachPorts.Contains(2))
                    {
                        if (playerControl.brick > 1)
                        {
                            return 2;
                        }
                    }
                    // 拥有商品港
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.brick > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.brick > 3)
                    {
                        return 4;
                    }
                    break;
                case 3:
                    // 拥有绵羊港
                    if (playerControl.reachPorts.Contains(3))
                    {
                        if (playerControl.sheep > 1)
                        {
                            return 2;
                        }
                    }
                    // 拥有商品港
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.sheep > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.sheep > 3)
                    {
                        return 4;
                    }
                    break;
                case 4:
                    // 拥有麦子港
                    if (playerControl.reachPorts.Contains(4))
                    {
                        if (playerControl.rice > 1)
                        {
                            return 2;
                        }
                    }
                    // 拥有商品港
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.rice > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.rice > 3)
                    {
                        return 4;
                    }
                    break;
                case 5:
                    // 拥有矿石港
                    if (playerControl.reachPorts.Contains(5))
                    {
                        if (playerControl.stone > 1)
                        {
                            return 2;
                        }
                    }
                    // 拥有商品港
                    else if (playerControl.reachPorts.Contains(6))
                    {
                        if (playerControl.stone > 2)
                        {
                            return 3;
                        }
                    }
                    else if (playerControl.stone > 3)
                    {
                        return 4;
                    }
                    break;
            }
            // -1 means no affordable rate exists for that resource.
            return -1;
        }

        /* 计算指定玩家座位号的最长道路数量 */
        private List<RoadControl> ComputeRoadLength(int playerSeat)
        {
            // Tries every owned road as a start and walks both ways from it, keeping the longest
            // path found; on equal lengths the earlier path stays. A player with no roads gets an
            // empty list, which is length 0.
            List<RoadControl> maxList = null;
            foreach (RoadControl roadControl in playerControls[playerSeat].buildedRoadsList)
            {
                List<RoadControl> list;

                list = ComputeLengthStartFromRoad(playerSeat, roadControl, false, new List<RoadControl>() { roadControl });
                if (maxList == null)
                {
                    maxList = list;
                }
                else
                {
                    if (list.Count > maxList.Count)
                    {
                        maxList = list;
                    }
                }
                // Every path has an owned road at one end, so walking left and right from each
                // owned road reaches every path.
                list = ComputeLengthStartFromRoad(playerSeat, roadControl, true, new List<RoadControl>() { roadControl });
                if (list.Count > maxList.Count)
                {
                    maxList = list;
                }
            }
            if (maxList == null)
            {
                maxList = new List<RoadControl>();
            }
            return maxList;
        }

        /* 指定玩家座位号和起始道路以及左右方向，计算道路总长度 */
        private List<RoadControl> ComputeLengthStartFromRoad(int playerSeat, RoadControl roadControl, bool toRight, List<RoadControl> list)
        {
            // Depth-first search: list is the path so far and ends at roadControl. From the chosen
            // end it tries each neighbouring road of the same player not yet in the path. It
            // returns the longest finished path, or list itself when no further step is possible.
            List<List<RoadControl>> warehouse = new List<List<RoadControl>>();
            if (toRight)
            {
                foreach (RoadControl roadControl1 in roadControl.rightRoadControls)
                {
                    // 该道路属于指定玩家座位号的道路
                    if (roadControl1.playerSeat == playerSeat)
                    {
                        // 当前操作的道路的右建筑属于指定的玩家座位号，或者为-1（说明还没有被占领，可以连接）
                        if (roadControl.rightBuildControl.playerSeat == playerSeat || roadControl.rightBuildControl.playerSeat == -1)
                        {
                            // The Contains test prevents cycles, so one road is never counted
                            // twice in a path. The owner test on the end build means a rival's
                            // build stops the walk at that end.
                            if (!list.Contains(roadControl1))
                            {
                                // Each branch gets its own copy of the path, so sibling branches
                                // never see each other's roads.
                                List<RoadControl> listNow = new List<RoadControl>();
                                foreach (RoadControl roadControl2 in list)
                                {
                                    listNow.Add(roadControl2);
                                }
                                listNow.Add(roadControl1);
                                // The walk continues from the next road's far end, and
                                // ComputeRoadToRight works out which side that is.
                                warehouse.Add(ComputeLengthStartFromRoad(playerSeat, roadControl1, ComputeRoadToRight(roadControl, roadControl1), listNow));
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (RoadControl roadControl1 in roadControl.leftRoadControls)
                {
                    // 该道路属于指定玩家座位号的道路
                    if (roadControl1.playerSeat == playerSeat)
                    {
                        // 当前操作的道路的左建筑属于指定的玩家座位号，或者为-1（说明还没有被占领，可以连接）
                        if (roadControl.leftBuildControl.playerSeat == playerSeat || roadControl.leftBuildControl.playerSeat == -1)
                        {
                            if (!list.Contains(roadControl1))
                            {
                                List<RoadControl> listNow = new List<RoadControl>();
                                foreach (RoadControl roadControl2 in list)
                                {
                                    listNow.Add(roadControl2);
                                }
                                listNow.Add(roadControl1);
                                // Same step as the right-hand case, mirrored for the left end.
                                warehouse.Add(ComputeLengthStartFromRoad(playerSeat, roadControl1, ComputeRoadToRight(roadControl, roadControl1), listNow));
                            }
                        }
                    }
                }
            }
            if (warehouse.Count > 0)
            {
                // The longest branch wins; among equal lengths the first one found is kept.
                List<RoadControl> maxList = warehouse[0];
                foreach (List<RoadControl> roadControls in warehouse)
                {
                    if (roadControls.Count > maxList.Count)
                    {
                        maxList = roadControls;
                    }
                }
                return maxList;
            }
            return list;
        }

        /* 依据两个道路判断左右关系 */
        private bool ComputeRoadToRight(RoadControl fromRoad, RoadControl roadControl)
        {
            // If fromRoad is listed among roadControl's right neighbours, the walk entered through
            // roadControl's right end and must leave by the left, so this returns false. Otherwise
            // it entered from the left and continues right. For example, moving from A to B where
            // A touches B's right end returns false.
            if (roadControl.rightRoadControls.Contains(fromRoad))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /* 计算当前建筑位置时为玩家增加了什么港口 */
        private void JudgePlayerReachPort(CatanPlayerControl playerControl, int buildPosition)
        {
            // Maps a build position to the port code that JudgeBuyResourcePayNum reads: 1 to 5 for
            // single-resource ports and 6 for the generic one. Each case pair gives two positions
            // the same code, and positions not listed add nothing.
            switch (buildPosition)
            {
                // 该位置为商品港
                case 0:
                    playerControl.reachPorts.Add(6);
                    break;
                case 3:
                    playerControl.reachPorts.Add(6);
                    break;
                // 该位置为绵羊港
                case 1:
                    playerControl.reachPorts.Add(3);
                    break;
                case 5:
                    playerControl.reachPorts.Add(3);
                    break;
                // 该位置为商品港
                case 10:
                    playerControl.reachPorts.Add(6);
                    break;
                case 15:
                    playerControl.reachPorts.Add(6);
                    break;
                // 该位置为木材港
                case 11:
                    playerControl.reachPorts.Add(1);
                    break;
                case 16:
                    playerControl.reachPorts.Add(1);
                    break;
                // 该位置为商品港
                case 26:
                    playerControl.reachPorts.Add(6);
                    break;
                case 32:
                    playerControl.reachPorts.Add(6);
                    break;
                // 该位置为矿石港
                case 38:
                    playerControl.reachPorts.Add(5);
                    break;
                case 43:
                    playerControl.reachPorts.Add(5);
                    break;
                // 该位置为砖块港
                case 42:
                    playerControl.reachPorts.Add(2);
                    break;
                case 46:
                    playerControl.reachPorts.Add(2);
                    break;
                // 该位置为麦子港
                case 48:
                    playerControl.reachPorts.Add(4);
                    break;
                case 52:
                    playerControl.reachPorts.Add(4);
                    break;
                // 该位置为商品港
                case 50:
                    playerControl.reachPorts.Add(6);
                    break;
                case 53:
                    playerControl.reachPorts.Add(6);
                    break;
            }
        }

        /* 判断游戏是否应该结束 */
        private bool JudgeGameOver(CatanPlayerControl playerControl)
        {
            // 若为联机版，则为非主机客户端不是GameCountrol控制器，直接返回false
            if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.History)
            {
                // In online and history modes this controller does not decide the end, so it
                // reports false without checking any score.
                return false;
            }
            // 得分大于等于10则判断为结束游戏
            if (playerControl.allScore >= 10)
            {
                // Returning true stops the caller's chain. In
                // RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat, the callback is then
                // skipped.
                ShowGameOver(null);
                return true;
            }
            return false;
        }

        /* 根据传输的地块信息展示地图 */
        private void ShowMap(MapBean datas, bool animate, Action callback)
        {
            // rp starts at the robber's current local position, so its z is kept and only x and y
            // move to the desert tile. With no tile of resource 0, the robber lands where it
            // already is and RobberPosition is left unchanged.
            Vector3 rp = Robber.transform.localPosition;
            // Pices, Nums and piceCoontrols are indexed in parallel with datas.resourceAndIndex,
            // so the data must not have more entries than there are tiles.
            for (int i = 0; i < datas.resourceAndIndex.Count; i++)
            {
                PiceBean resourceAndIndex = datas.resourceAndIndex[i];
                Transform pice = Pices[i];
                // Resource codes 1 to 5 pick prefabs 0 to 4, and code 0 uses prefab 5.
                GameObject newResource = Instantiate(Prefabs_Resource[resourceAndIndex.hexagonResource != 0 ? resourceAndIndex.hexagonResource - 1 : 5]);
                newResource.transform.SetParent(pice, false);
                if (animate)
                {
                    newResource.transform.localScale = Vector3.zero;
                    newResource.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
                }
                piceCoontrols[i].resourceType = resourceAndIndex.hexagonResource;
                piceCoontrols[i].num = resourceAndIndex.diceResourceNum;
                // A dice number of 0 leaves the tile without a number token.
                if (resourceAndIndex.diceResourceNum != 0)
                {
                    Transform numPoint = Nums[i];
                    // Numbers above 6 subtract 3 instead of 2, so 6 and 8 get adjacent prefabs:
                    // 2→0, 6→4, 8→5, 12→9.
                    GameObject newNum = Instantiate(Prefabs_Num[resourceAndIndex.diceResourceNum - (resourceAndIndex.diceResourceNum > 6 ? 3 : 2)]);
                    newNum.transform.SetParent(numPoint, false);
                    if (animate)
                    {
                        newNum.transform.localScale = Vector3.zero;
                        newNum.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
                    }
                }
                // 沙漠地块为强盗的初始位置
                if (resourceAndIndex.hexagonResource == 0)
                {
                    RobberPosition = i;
                    rp.x = pice.transform.localPosition.x;
                    rp.y = pice.transform.localPosition.y;
                }
            }
            // 先让地图展开，延迟0.5后执行强盗的飞行动画
            if (animate)
            {
                // The robber waits 0.5 s for the tiles to scale in, then jumps for 0.5 s. callback
                // runs only after the jump, about 1 s after the call.
                DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                {
                    Robber.transform.DOLocalJump(rp, 1, 1, 0.5f).onComplete = () =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    };
                };
            }
            else
            {
                // Without animation everything is placed at once, and callback runs before ShowMap
                // returns.
                Robber.transform.localPosition = rp;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /* 高亮显示当前活动的玩家 */
        private void HighlightPlayer()
        {
            // Each player's turn background and icon are shown only for turnSeat.
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl playerControl = playerControls[i];
                playerControl.turnBg.SetActive(i == turnSeat);
                playerControl.turnImage.gameObject.SetActive(i == turnSeat);
                // The countdown view is used only in online and history modes. The active player's
                // view becomes timeView and shows timeNow rounded up, so 7.2 s shows 8. Every
                // other view is hidden and emptied of its child objects.
                if (GameSettingControl.Instance().mode == GameMode.Online || GameSettingControl.Instance().mode == GameMode.History)
                {
                    if (i == turnSeat)
                    {
                        timeView = playerControl.timeView;
                        playerControl.timeView.SetActive(true);
                        ChangeTimeNum((int)Math.Ceiling(timeNow));
                    }
                    else
                    {
                        playerControl.timeView.SetActive(false);
                        int childCount = playerControl.timeView.transform.childCount;
                        for (int j = 0; j < childCount; j++)
                        {
                            Destroy(playerControl.timeView.transform.GetChild(j).gameObject);
                        }
                    }
                }
            }
        }

        /* 重置游戏的桌子 */
        private void ResetSingleGame()
        {
            // Each player's state is reset first and then redrawn through RefreshPlayerInfo.
            for (int i = 0; i < playerControls.Count; i++)
            {
                playerControls[i].ResetPlayerControl();
                RefreshPlayerInfo(i);
            }

            // The child count is read once before destroying. Unity's Destroy takes effect at
            // frame end, so GetChild(i) stays valid through the loop.
            int count = layer_adder.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Destroy(layer_adder.transform.GetChild(i).gameObject);
            }

            foreach (PiceCoontrol piceCoontrol in piceCoontrols)
            {
                piceCoontrol.ResetPiceControl();
            }

            foreach (Transform num in Nums)
            {
                // Removes the number token that ShowMap placed under each Nums point.
                if (num.childCount > 0)
                {
                    Destroy(num.GetChild(0).gameObject);
                }
            }

            foreach (BuildControl buildControl in buildControls)
            {
                buildControl.ResetBuildControl();
            }

            foreach (RoadControl roadControl in roadControls)
            {
                roadControl.ResetRoadControl();
            }

            // gameInitState 0 starts the game before the opening rounds; JudgeCanRoad treats every
            // value but 2 with its opening rule.
            gameInitState = 0;

            stepCount = 1;

            RoadFlag.SetActive(false);
            RoadFlag.transform.position = RoadFlagDefaultPosition.position;
            roadLongestSeat = -1;

            RiderFlag.SetActive(false);
            RiderFlag.transform.position = RoadFlagDefaultPosition.position;
            riderSeat = -1;

            // These stock labels match the caps the buy checks use: 15 roads, 5 settlements and 4
            // cities.
            text_roadNum.text = 15 + "";
            text_build1Num.text = 5 + "";
            text_build2Num.text = 4 + "";
            // CardsNum also serves as the deck count that JudgeCanBuyCard parses.
            CardsNum.text = 25 + "";

            actionState = PlayerActionState.Idle;

            actionBeanHold = null;

            Robber.transform.localPosition = RobberDefaultPosition.localPosition;
            // With RobberPosition -1, HighlightCanRobePices lights every tile until ShowMap sets
            // the desert position.
            RobberPosition = -1;
        }

        /* 高亮显示可建造的地点 */
        private void HighlightCanBuildsLocations(bool toLight)
        {
            // Layer 0 makes an object receive clicks again, and layer 2, Unity's Ignore Raycast
            // layer, blocks them. Each highlight mode sets its own clickType: 1 here, 2 for
            // upgrades, 3 for robbery, and 0 when turned off.
            if (toLight)
            {
                foreach (BuildControl buildControl1 in buildControls)
                {
                    if (JudgeCanBuild(meSeat, buildControl1))
                    {
                        buildControl1.clickType = 1;
                        buildControl1.gameObject.layer = 0;
                        buildControl1.ShowTag(true);
                    }
                }
            }
            else
            {
                // Turning off resets every build, not only the highlighted ones, so it also clears
                // highlights left by the upgrade and robbery modes.
                foreach (BuildControl buildControl1 in buildControls)
                {
                    buildControl1.clickType = 0;
                    buildControl1.gameObject.layer = 2;
                    buildControl1.ShowTag(false);
                }
            }
        }

        /* 高亮显示可建造道路的地点 */
        private void HighlightCanRoadLocations(bool toLight)
        {
            if (toLight)
            {
                foreach (RoadControl roadControl in roadControls)
                {
                    // Uses JudgeCanRoad for meSeat, so only legal spots for the local player
                    // become clickable. Roads have no clickType to set.
                    if (JudgeCanRoad(meSeat, roadControl))
                    {
                        roadControl.gameObject.layer = 0;
                        roadControl.ShowTag(true);
                    }
                }
            }
            else
            {
                foreach (RoadControl roadControl in roadControls)
                {
                    roadControl.gameObject.layer = 2;
                    roadControl.ShowTag(false);
                }
            }
        }

        /* 高亮显示可以升级为城市的如房屋 */
        private void HighlightCanLevelUpBuilds(bool toLight)
        {
            if (toLight)
            {
                foreach (BuildControl buildControl1 in buildControls)
                {
                    // Only the local player's level-1 builds are offered for upgrade.
                    if (buildControl1.playerSeat == meSeat && buildControl1.level == 1)
                    {
                        buildControl1.clickType = 2;
                        buildControl1.gameObject.layer = 0;
                        buildControl1.ShowTag(true);
                    }
                }
            }
            else
            {
                foreach (BuildControl buildControl1 in buildControls)
                {
                    buildControl1.clickType = 0;
                    buildControl1.gameObject.layer = 2;
                    buildControl1.ShowTag(false);
                }
            }
        }

        /* 高亮显示可以强盗移动的新区域 */
        private void HighlightCanRobePices(bool toLight)
        {
            for (int i = 0; i < piceCoontrols.Count; i++)
            {
                PiceCoontrol piceCoontrol = piceCoontrols[i];
                if (toLight)
                {
                    // The robber's current tile is left out, so the robber has to move to a
                    // different tile.
                    if (i != RobberPosition)
                    {
                        piceCoontrol.gameObject.layer = 0;
                        piceCoontrol.ShowTag(true);
                    }
                }
                else
                {
                    piceCoontrol.gameObject.layer = 2;
                    piceCoontrol.ShowTag(false);
                }
            }
        }

        /* 计算指定位置的地块中，可以进行强盗选择计数的房屋列表 */
        public List<BuildControl> ComputeCanRobeBuilds(int pice)
        {
            // Lists builds on the tile whose owners hold at least one resource, skipping unowned
            // builds. A player with several builds on the tile appears once per build, and nothing
            // here excludes the local player's own builds.
            PiceCoontrol pc = piceCoontrols[pice];
            List<BuildControl> list = new List<BuildControl>();
            foreach (BuildControl buildControl in pc.buildControls)
            {
                if (buildControl.playerSeat != -1)
                {
                    CatanPlayerControl playerControl = playerControls[buildControl.playerSeat];
                    if (playerControl.ResourceCount > 0)
                    {
                        list.Add(buildControl);
                    }
                }
            }
            return list;
        }

        /* 高亮显示可以强盗计数的房屋 */
        private void HighlightCanRobeBuilds(bool toLight)
        {
            if (toLight)
            {
                // Uses the same filter as ComputeCanRobeBuilds, but on RobberPosition, so it needs
                // the robber already moved to a valid tile index.
                foreach (BuildControl buildControl in piceCoontrols[RobberPosition].buildControls)
                {
                    // 这个位置有建筑
                    if (buildControl.playerSeat != -1)
                    {
                        CatanPlayerControl playerControl = playerControls[buildControl.playerSeat];
                        // 这个建筑座位号向的玩家有资源
                        if (playerControl.ResourceCount > 0)
                        {
                            buildControl.clickType = 3;
                            buildControl.gameObject.layer = 0;
                            buildControl.ShowTag(true);
                        }
                    }
                }
            }
            else
            {
                foreach (BuildControl buildControl in buildControls)
                {
                    buildControl.clickType = 0;
                    buildControl.gameObject.layer = 2;
                    buildControl.ShowTag(false);
                }
            }
        }

        /* 计算5条以上最长道路的玩家有哪些，并依此计算并刷新显示最长道路的奖励小旗 */
        private void RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(bool judgeGameOver, Action callback)
        {
            // Recomputes every player's roadLength, then picks the holder. The first seat at 5 or
            // more is chosen, and a later seat replaces it only with a strictly longer road, or an
            // equal one if that seat already holds the flag. If seats 0 and 2 are both at 6 and
            // seat 2 holds the flag, seat 2 keeps it. If seat 1 holds it at 5 and seat 0 reaches
            // 6, seat 0 takes it.
            int maxIndex = -1;
            CatanPlayerControl gameOverPlayer = null;
            List<RoadControl> roadList = null;
            // 遍历所有玩家，计算其最长道路，若最大长度大于等于5则说明其有可能是最长道路的玩家
            for (int i = 0; i < playerControls.Count; i++)
            {
                CatanPlayerControl playerControl = playerControls[i];
                List<RoadControl> tempList = ComputeRoadLength(i);
                playerControl.roadLength = tempList.Count;

                RefreshPlayerInfo(i);
                // Roads shorter than 5 never compete for the flag.
                if (playerControl.roadLength > 4)
                {
                    // 第一次赋值
                    if (maxIndex == -1)
                    {
                        maxIndex = i;
                        gameOverPlayer = playerControl;
                        roadList = tempList;
                    }
                    else
                    {
                        CatanPlayerControl curMaxPlayerControl = playerControls[maxIndex];
                        // 玩家座位号i比之前最大长度玩家的道路数量要大
                        if (playerControl.roadLength > curMaxPlayerControl.roadLength)
                        {
                            maxIndex = i;
                            gameOverPlayer = playerControl;
                            roadList = tempList;
                        }
                        // 玩家座位号i比之前最大长度玩家的道路数量一致，且同时还是现有的最长道路所属玩家
                        else if (playerControl.roadLength == curMaxPlayerControl.roadLength && roadLongestSeat == i)
                        {
                            maxIndex = i;
                            gameOverPlayer = playerControl;
                            roadList = tempList;
                        }
                    }
                }
            }

            // 若最后maxIndex还是-1，则说明没有出现5根以上道路的玩家
            if (maxIndex == -1)
            {
                // 还原最长道路的小旗并回弹
                if (roadLongestSeat != -1)
                {
                    // 先把原本的最长道路玩家的分数减2
                    PlayerAddScore(roadLongestSeat, -2);
                    // 短期内最长道路的奖励归0
                    roadLongestSeat = -1;
                    // 小旗回位
                    DOTween.Sequence().Append(RoadFlag.transform.DOScale(10, 0.5f)).Join(RoadFlag.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f)).Append(RoadFlag.transform.DOScale(1, 0.5f)).Join(RoadFlag.transform.DOMove(RoadFlagDefaultPosition.position, 0.5f)).onComplete = () =>
                    {
                        // 关闭小旗显示
                        RoadFlag.SetActive(false);
                        // When the flag is taken back, callback runs only after the 1 s return
                        // animation ends.
                        if (callback != null)
                        {
                            callback();
                        }
                    };
                }
                else
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            }
            else
            {
                // 最大长度大于等于5，并之前没有最长道路的玩家
                if (roadLongestSeat == -1)
                {
                    roadLongestSeat = maxIndex;
                    // PlayerOwnLongestRoadFlag receives the winning path, and the +2 and the
                    // game-over check wait until it finishes.
                    PlayerOwnLongestRoadFlag(roadLongestSeat, roadList, () =>
                    {
                        PlayerAddScore(roadLongestSeat, 2);
                        // 判断游戏是否结束
                        if (judgeGameOver && JudgeGameOver(gameOverPlayer))
                        {
                            // A finished game stops here, and callback is never called.
                            return;
                        }
                        // 若继续的回调函数不为空，则执行后续的动作
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
                else
                {
                    // 最大长度大于等于5，并且与之前的最长道路玩家不是一个人
                    if (roadLongestSeat != maxIndex)
                    {
                        // The old holder loses 2 and is refreshed before the new holder gains 2,
                        // so the drop shows at once.
                        PlayerAddScore(roadLongestSeat, -2);
                        RefreshPlayerInfo(roadLongestSeat);
                        roadLongestSeat = maxIndex;


                        PlayerOwnLongestRoadFlag(roadLongestSeat, roadList, () =>
                        {
                            PlayerAddScore(roadLongestSeat, 2);
                            // 判断游戏是否结束
                            if (judgeGameOver && JudgeGameOver(gameOverPlayer))
                            {
                                return;
                            }
                            // 若继续的回调函数不为空，则执行后续的动作
                            if (callback != null)
                            {
                                callback();
                            }
                        });
                    }
                    else
                    {
                        // 若继续的回调函数不为空，则执行后续的动作
                        if (callback != null)
                        {
                            // When the same holder keeps the flag, no score changes and callback
                            // runs immediately.
                            callback();
                        }
                    }


                }
            }
        }


        /* 在指定玩家座位号，指定道路位置上，延迟多久后建造一根道路，后续操作 */
        private void CreateRoad(int playerSeat, int rcPosition, float delayTime, Action<bool> callBack)
        {
            // Ownership, the piece count and the player's road list change at once, before any
            // delay. Checks and longest-road walks made right after this call already see the new
            // road; only sound and visuals wait for delayTime.
            RoadControl roadControl = roadControls[rcPosition];
            CatanPlayerControl playerControl = playerControls[playerSeat];
            roadControl.playerSeat = playerSeat;
            playerControl.RoadedNum++;
            // Only the local player's turn updates the stock label and disables the road button at
            // the 15-road cap.
            if (turnSeat == meSeat)
            {
                text_roadNum.text = (15 - playerControl.RoadedNum) + "";
                if (playerControl.RoadedNum > 14)
                {
                    Btn_road.interactable = false;
                }
            }
            // 将该道路添加进玩家控制器上已占领的道路list中
            playerControl.buildedRoadsList.Add(roadControl);
            DOTween.Sequence().AppendInterval(delayTime).onComplete = () =>
            {

                // There are three paths: road-card placement, gameInitState 2, and plain
                // placement. The first two run the full longest-road refresh with the game-over
                // check, while the last only raises this player's roadLength.
                if (actionState == PlayerActionState.RoadCard)
                {
                    // 播放建造道路的声音
                    audioPlayer.playSound(sound_createRoad);

                    // 为新添加的道路添加一个闪烁的动画
                    FlashAtPositioin(roadControl.transform.position);

                    DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                    {
                        // 生成玩家颜色的道路，并播放放大动画
                        GameObject newRoad = Instantiate(Prefabs_Road[playerSeat]);
                        newRoad.transform.SetParent(roadControl.transform, false);
                        newRoad.transform.eulerAngles = new Vector3(0, 0, roadControl.rotateAngle);
                        newRoad.transform.localScale = new Vector3(0, 0, 0);
                        newRoad.transform.DOScale(1, 0.5f).onComplete = () =>
                        {
                            //判断当前的道路是不是为第2张道路卡的计数，若是则需要撤销道路卡的使用
                            roadCardNum++;
                            // roadCardNum counts roads built under the card. On the second road it
                            // destroys usingCard, returns actionState to Idle, resets the count
                            // and passes true to callBack; the first road passes false.
                            bool isUseCardEnd = false;
                            if (roadCardNum == 2)
                            {
                                isUseCardEnd = true;
                                if (usingCard != null)
                                {
                                    Destroy(usingCard);
                                }
                                actionState = PlayerActionState.Idle;
                                roadCardNum = 0;
                            }

                            RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(true, () =>
                            {
                                // 后续操作
                                if (callBack != null)
                                {
                                    callBack(isUseCardEnd);
                                }
                            });
                        };
                    };
                }
                else
                {
                    // 开局操作
                    if (gameInitState == 2)
                    {
                        // 播放资源放置的声音
                        audioPlayer.playSound(sound_sendResources);

                        // 道路建造胡需要播放一个飞机给到对应的建筑
                        SendResourceToBuild(playerSeat, 1, Camera.main.WorldToScreenPoint(roadControl.transform.position), 0, null);

                        // Resource codes 1 and 2 are sent with the road's screen position, 0.1 s
                        // apart, and the road is built only in the second one's completion
                        // callback.
                        SendResourceToBuild(playerSeat, 2, Camera.main.WorldToScreenPoint(roadControl.transform.position), 0.1f, () =>
                         {
                             // 播放建造道路的声音
                             audioPlayer.playSound(sound_createRoad);

                             // 为新添加的道路添加一个闪烁的动画
                             FlashAtPositioin(roadControl.transform.position);

                             DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                             {
                                 // 生成玩家颜色的道路，并播放放大动画
                                 GameObject newRoad = Instantiate(Prefabs_Road[playerSeat]);
                                 newRoad.transform.SetParent(roadControl.transform, false);
                                 newRoad.transform.eulerAngles = new Vector3(0, 0, roadControl.rotateAngle);
                                 newRoad.transform.localScale = new Vector3(0, 0, 0);
                                 newRoad.transform.DOScale(1, 0.5f).onComplete = () =>
                                 {
                                     RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat(true, () =>
                                     {
                                         // 后续操作
                                         if (callBack != null)
                                         {
                                             callBack(false);
                                         }
                                     });
                                 };
                             };
                         });

                    }
                    else
                    {
                        // 播放建造道路的声音
                        audioPlayer.playSound(sound_createRoad);

                        // 为新添加的道路添加一个闪烁的动画
                        FlashAtPositioin(roadControl.transform.position);

                        DOTween.Sequence().AppendInterval(0.5f).onComplete = () =>
                        {
                            // 生成玩家颜色的道路，并播放放大动画
                            GameObject newRoad = Instantiate(Prefabs_Road[playerSeat]);
                            newRoad.transform.SetParent(roadControl.transform, false);
                            newRoad.transform.eulerAngles = new Vector3(0, 0, roadControl.rotateAngle);
                            newRoad.transform.localScale = new Vector3(0, 0, 0);
                            newRoad.transform.DOScale(1, 0.5f).onComplete = () =>
                            {
                                // 只刷新该玩家的道路长度
                                List<RoadControl> list = ComputeRoadLength(playerSeat);
                                // roadLength only grows on this path and the flag is not
                                // reassigned, so callBack gets false without any game-over check.
                                if (list.Count > playerControl.roadLength)
                                {
                                    playerControl.roadLength = list.Count;
                                }
                                RefreshPlayerInfo(playerSeat);

                                // 后续操作
                                if (callBack != null)
                                {
                                    callBack(false);
                                }
                            };
                        };
                    }

                }


            };
        }

    }
}
