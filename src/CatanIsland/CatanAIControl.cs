/*
 * Makes the decisions for a computer player. ComputeAction is called repeatedly during a seat's
 * turn and returns one PlayerActionBean per call, ending with FINISH. NextAction tries a fixed
 * priority of playing a development card, upgrading to a city, building, building a road, buying a
 * card and a bank trade, and checks each first with GameControl's Judge* rules. Separate Compute*
 * methods answer the prompts for robber placement, the robbery victim, discarding on a seven, and
 * the resource picks for the harvest and monopoly cards. Candidates are scored and resolved
 * through Best, and the per-turn fields cap how many actions one turn may take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace CatanIsland
{
    //电脑玩家的决策：每一步都先用 GameControl 自己的 Judge* 规则检查，只做合法且付得起的操作
    public class CatanAIControl
    {
        /// <summary>
        /// Lazily created shared instance, so the per-turn counters below are shared by every AI
        /// seat.
        /// </summary>
        private static CatanAIControl instance;

        public static CatanAIControl Instance()
        {
            if (instance == null)
            {
                instance = new CatanAIControl();
            }
            return instance;
        }

        //费用，下标为资源类型-1（1 木材 2 砖块 3 绵羊 4 麦子 5 矿石）
        static readonly int[] RoadCost = { 1, 1, 0, 0, 0 };
        static readonly int[] BuildCost = { 1, 1, 1, 1, 0 };
        static readonly int[] CityCost = { 0, 0, 0, 2, 3 };
        /// <summary>
        /// NextAction compares a goal to CardCost by reference, so Goals must add these same array
        /// instances rather than copies.
        /// </summary>
        static readonly int[] CardCost = { 0, 0, 1, 1, 1 };
        /// <summary>
        /// Stands for "no goal": Deficit against it is always 0.
        /// </summary>
        static readonly int[] NoCost = { 0, 0, 0, 0, 0 };

        //每回合最多操作数，到了就结束回合
        const int MaxActionsPerTurn = 20;
        /// <summary>
        /// This is compared by reference with gameControl.gameCards, so a new deck list starts a
        /// new count even when the same seat is still acting.
        /// </summary>
        List<int> turnGame;//本局的牌堆（每局新建），用来认出新的一局
        int turnSeat = -1;
        /// <summary>
        /// Counts the actions returned since this seat's turn started.
        /// </summary>
        int turnActions;

        //本回合（掷骰子之后）的下一步操作，最后为 FINISH
        public PlayerActionBean ComputeAction(GameControl gameControl, int seat)
        {
            // The count resets when the deck list is replaced or another seat calls. For example,
            // seat 2 acting right after seat 1 starts again at 0.
            if (turnGame != gameControl.gameCards || turnSeat != seat)
            {
                turnGame = gameControl.gameCards;
                turnSeat = seat;
                turnActions = 0;
            }
            // After 20 actions, FINISH is forced without consulting NextAction.
            PlayerActionBean bean = turnActions < MaxActionsPerTurn ? NextAction(gameControl, seat) : new PlayerActionBean() { actionType = ActionTypeNo.FINISH };
            turnActions++;
            // Clearing turnSeat makes the next call for the same seat, on its next turn, start a
            // fresh count even if it is the only AI.
            if (bean.actionType == ActionTypeNo.FINISH) turnSeat = -1;
            bean.seatNum = seat;
            // seatNum and playerId are filled in here, so NextAction never needs to set them.
            bean.playerId = gameControl.playerControls[seat].playerId;
            return bean;
        }

        PlayerActionBean NextAction(GameControl gameControl, int seat)
        {
            CatanPlayerControl pc = gameControl.playerControls[seat];
            PlayerActionBean bean = new PlayerActionBean();
            //发展卡（用过一张后 ChangeCardStatus(false)，本回合不再能用）
            bean.cardIndex = ChooseCard(gameControl, seat);
            if (bean.cardIndex != -1)
            {
                bean.actionType = ActionTypeNo.PROPERTY_CARD;
                return bean;
            }
            //升级城市
            if (gameControl.JudgeCanBuyLevelUpBuild(seat))
            {
                bean.actionType = ActionTypeNo.LEVELUP;
                bean.position = BestCity(gameControl, seat);
                return bean;
            }
            //建房子
            bean.position = gameControl.JudgeCanBuyBuild(seat) ? ComputeBuildPosition(gameControl, seat) : -1;
            if (bean.position != -1)
            {
                bean.actionType = ActionTypeNo.BUILD;
                return bean;
            }
            //修路：只在没有可建房的点时
            bean.position = gameControl.JudgeCanBuyRoad(seat) && NeedRoad(gameControl, seat) ? ComputRoadPosition(gameControl, seat) : -1;
            if (bean.position != -1)
            {
                bean.actionType = ActionTypeNo.ROAD;
                return bean;
            }
            //买卡（PlayerBuyCard 拿的是牌堆顶 gameCards[0]）：不耽误当前目标，或手上超过 7 张时
            List<int[]> goals = Goals(gameControl, seat);
            int[] have = Have(pc);
            int[] goal = goals.Count > 0 ? goals[0] : NoCost;
            // This is the hand after paying CardCost (one sheep, one rice and one stone). Counts
            // may go negative, which Deficit simply treats as a larger shortfall.
            int[] after = { have[0], have[1], have[2] - 1, have[3] - 1, have[4] - 1 };
            // A card is bought when the top goal is a card, when the hand holds more than 7
            // resources, or when paying for it leaves the shortfall for the goal unchanged.
            // Example: with goal BuildCost and have {1,1,2,1,1}, after is {1,1,1,0,0`}`, so the
            // deficit goes from 0 to 1 and no card is bought.
            if (HasCards(gameControl) && gameControl.JudgeCanBuyCard(seat)
                && (goal == CardCost || pc.ResourceCount > 7 || Deficit(after, goal) == Deficit(have, goal)))
            {
                bean.actionType = ActionTypeNo.BUY_CARD;
                // Here cardIndex holds the deck's top entry, not an index into the hand.
                bean.cardIndex = gameControl.gameCards[0];
                return bean;
            }
            //银行兑换：castoff 为付出的资源（每张一项），resource 为 [换得的资源]，同 SureBuyResource
            foreach (int[] g in goals)
            {
                int[] trade = PlanTrade(pc, g);
                // A payNum of -1 from JudgeBuyResourcePayNum skips this goal.
                int payNum = trade == null ? -1 : gameControl.JudgeBuyResourcePayNum(seat, trade[0]);
                if (payNum != -1)
                {
                    bean.actionType = ActionTypeNo.BUY_RESOURCE;
                    // There is one castoff entry per card paid. For example, a 4:1 trade of wood
                    // gives [1,1,1,1].
                    bean.castoff = Enumerable.Repeat(trade[0], payNum).ToList();
                    bean.resource = new List<int>() { trade[1] };
                    return bean;
                }
            }
            // This is reached when nothing is affordable or useful.
            bean.actionType = ActionTypeNo.FINISH;
            return bean;
        }

        //可建房的建筑点（开局只看间隔规则，正常阶段还要连着自己的路：都由 JudgeCanBuild 判断），产出好的优先；没有时 -1
        public int ComputeBuildPosition(GameControl gameControl, int seat)
        {
            bool[] produced = Produced(gameControl, seat);
            List<BuildControl> builds = gameControl.buildControls;
            // Best returns -1 when JudgeCanBuild rejects every vertex.
            return Best(builds.Count, i => gameControl.JudgeCanBuild(seat, builds[i]) ? SpotValue(builds[i], produced) : (int?)null);
        }

        //可修的道路（开局时 JudgeCanRoad 只认刚放的房子旁的路），通向好的建房点的优先；没有或已有 15 条时 -1
        public int ComputRoadPosition(GameControl gameControl, int seat)
        {
            //15 条的上限也管住道路卡的第二条路（那里不再检查）
            if (gameControl.playerControls[seat].RoadedNum > 14) return -1;
            bool[] produced = Produced(gameControl, seat);
            List<RoadControl> roads = gameControl.roadControls;
            // A road is valued by its better end. Roads whose ends are both blocked by others
            // score 0 but still stay candidates.
            return Best(roads.Count, i => gameControl.JudgeCanRoad(seat, roads[i])
                ? Math.Max(EndValue(roads[i].leftBuildControl, seat, produced), EndValue(roads[i].rightBuildControl, seat, produced)) : (int?)null);
        }

        //强盗放置的地块：不是现在的位置，挨着别人（得分高、有资源的优先）的建筑，不挨自己的
        public int ComputePlaceTheRobe(GameControl gameControl, int seat)
        {
            // Each own building costs 100. Each other player's building adds level * (pips + 1) +
            // the owner's score + 5 if the owner holds resources. Example: a city on a 6 (5 pips)
            // whose owner has 4 points and some cards gives 2*6 + 4 + 5 = 21.
            return Best(gameControl.piceCoontrols.Count, i =>
            {
                // Only the current robber hex is excluded, so with two or more hexes a position is
                // always found.
                if (i == gameControl.RobberPosition) return null;
                PiceCoontrol pice = gameControl.piceCoontrols[i];
                int score = 0;
                foreach (BuildControl build in pice.buildControls)
                {
                    if (build.playerSeat == seat)
                    {
                        score -= 100;
                    }
                    else if (build.playerSeat != -1)
                    {
                        CatanPlayerControl other = gameControl.playerControls[build.playerSeat];
                        score += build.level * (Pips(pice.num) + 1) + other.score + (other.ResourceCount > 0 ? 5 : 0);
                    }
                }
                return score;
            });
        }

        //被掠夺的玩家座位：该地块上有建筑、有资源的别人，资源多的优先；没有时 -1
        public int ComputeRobePlayer(GameControl gameControl, int robePosition, int seat)
        {
            //ComputeCanRobeBuilds 只列出主人有资源的建筑
            List<BuildControl> builds = gameControl.ComputeCanRobeBuilds(robePosition);
            // Ties between equally rich victims are broken randomly by Best.
            return Best(gameControl.playerControls.Count, i => i != seat && builds.Any(build => build.playerSeat == i)
                ? gameControl.playerControls[i].ResourceCount : (int?)null);
        }

        //掷出 7 时弃的资源：每张一项（同 ThePlayerDropResources），共 ResourceCount/2 张，先弃当前目标用不上又最多的
        public List<int> ComputeDropCards(GameControl gameControl, int seat)
        {
            CatanPlayerControl pc = gameControl.playerControls[seat];
            int[] have = Have(pc);
            int[] keep = MainGoal(gameControl, seat);
            List<int> drops = new List<int>();
            // Discards half the hand rounded down. For example, 9 resources give 4 drops.
            for (int n = pc.ResourceCount / 2; n > 0; n--)
            {
                int type = -1;
                for (int t = 0; t < 5; t++)
                {
                    // The type with the largest surplus over the main goal (have - keep) is
                    // dropped, the lowest index winning ties, and only types still held qualify.
                    // Example: with have {3,0,1,2,0} and keep BuildCost, wood is dropped first.
                    if (have[t] > 0 && (type == -1 || have[t] - keep[t] > have[type] - keep[type])) type = t;
                }
                // type is never -1 here, because dropping at most half the hand always leaves at
                // least one card held.
                have[type]--;
                drops.Add(type + 1);
            }
            return drops;
        }

        //丰收卡拿的资源：离当前目标缺得最多的（没有目标时为手上最少的）
        public int ComputFSResource(GameControl gameControl, int seat)
        {
            int[] have = Have(gameControl.playerControls[seat]);
            int[] goal = MainGoal(gameControl, seat);
            // The score is the shortfall goal - have. Example: with have {2,0,1,0,3} and goal
            // CityCost the scores are -2,0,-1,2,0, so rice (type 4) is chosen. With NoCost the
            // scarcest resource wins.
            return Best(5, t => goal[t] - have[t]) + 1;
        }

        //垄断卡要的资源：别的玩家手上合计最多的
        public int ComputeLDResource(GameControl gameControl, int seat)
        {
            // Adding 1 converts the index back to a resource type.
            return Best(5, t => OthersHold(gameControl, seat, t)) + 1;
        }

        //要用的卡在手牌中的下标：只用 canUse 的 1-4 号卡（5-9 分数卡从不能用），没有时 -1
        int ChooseCard(GameControl gameControl, int seat)
        {
            CatanPlayerControl pc = gameControl.playerControls[seat];
            // Starting bestRank at 0 means cards ranked 0 are never chosen. Because the comparison
            // is strict, the first card with the top rank wins. The order is knight on own hex
            // (5), harvest (4), monopoly (3), road (2), knight (1).
            int best = -1;
            int bestRank = 0;
            for (int i = 0; i < pc.cards.Count; i++)
            {
                CardBean card = pc.cards[i];
                if (!card.canUse || card.cardType < 1 || card.cardType > 4) continue;
                int rank = 0;
                switch (card.cardType)
                {
                    case 1://道路卡：还能修两条路时
                        // RoadedNum below 14 leaves room for both roads under the 15 cap.
                        rank = pc.RoadedNum < 14 && HasRoad(gameControl, seat) ? 2 : 0;
                        break;
                    case 2://侠客卡：强盗压着自己时最先用
                        rank = RobberOnSeat(gameControl, seat) ? 5 : 1;
                        break;
                    case 3://丰收卡
                        rank = 4;
                        break;
                    case 4://垄断卡：别人合计至少有 3 张同种资源时
                        // A value above 2 means the others hold at least 3 of one type.
                        rank = Enumerable.Range(0, 5).Max(t => OthersHold(gameControl, seat, t)) > 2 ? 3 : 0;
                        break;
                }
                if (rank > bestRank)
                {
                    best = i;
                    bestRank = rank;
                }
            }
            return best;
        }

        //现在能追求的目标（费用），按还缺的张数从少到多
        List<int[]> Goals(GameControl gameControl, int seat)
        {
            CatanPlayerControl pc = gameControl.playerControls[seat];
            List<int[]> goals = new List<int[]>();
            // The city goal needs a settlement to upgrade and fewer than 4 cities.
            if (pc.Builded1Num > 0 && pc.Builded2Num < 4) goals.Add(CityCost);
            // Settlements are capped at 5.
            if (pc.Builded1Num < 5 && HasBuildSpot(gameControl, seat)) goals.Add(BuildCost);
            if (NeedRoad(gameControl, seat)) goals.Add(RoadCost);
            if (HasCards(gameControl)) goals.Add(CardCost);
            int[] have = Have(pc);
            // OrderBy is stable, so equal shortfalls keep the order city, build, road, card.
            return goals.OrderBy(g => Deficit(have, g)).ToList();
        }

        int[] MainGoal(GameControl gameControl, int seat)
        {
            List<int[]> goals = Goals(gameControl, seat);
            // NoCost is used when no goal applies, for example when piece limits are reached and
            // the deck is empty.
            return goals.Count > 0 ? goals[0] : NoCost;
        }

        //没有可建房的点、房子还能建、有路可修时才修路
        bool NeedRoad(GameControl gameControl, int seat)
        {
            CatanPlayerControl pc = gameControl.playerControls[seat];
            return pc.RoadedNum < 15 && pc.Builded1Num < 5 && !HasBuildSpot(gameControl, seat) && HasRoad(gameControl, seat);
        }

        //用多余的资源（港口比例 2/3/4，同 JudgeBuyResourcePayNum）能换齐 cost 时，返回第一笔 {付出, 换得}；换不齐时 null
        int[] PlanTrade(CatanPlayerControl pc, int[] cost)
        {
            int[] have = Have(pc);
            int[] first = null;
            //每轮补一张缺的，缺的张数每轮少一
            for (;;)
            {
                int get = -1;
                for (int t = 0; t < 5 && get == -1; t++)
                {
                    if (have[t] < cost[t]) get = t;
                }
                if (get == -1) return first;
                int give = -1;
                int rate = 0;
                for (int t = 0; t < 5; t++)
                {
                    // The rate is 2 with the port matching the type (type + 1), otherwise 3 with
                    // port 6, otherwise 4.
                    int r = pc.reachPorts.Contains(t + 1) ? 2 : pc.reachPorts.Contains(6) ? 3 : 4;
                    if (t != get && have[t] - r >= cost[t] && (give == -1 || have[t] - cost[t] > have[give] - cost[give]))
                    {
                        give = t;
                        rate = r;
                    }
                }
                // Returns null if any shortfall cannot be covered, even when earlier trades were
                // possible.
                if (give == -1) return null;
                // Only the first trade is returned. The later rounds only confirm that the whole
                // plan is feasible.
                if (first == null) first = new int[] { give + 1, get + 1 };
                have[give] -= rate;
                have[get]++;
            }
        }

        //升级的房子：自己的房子里产出最好的
        int BestCity(GameControl gameControl, int seat)
        {
            List<BuildControl> builds = gameControl.buildControls;
            // Every type is already marked as seen, so there is no diversity bonus and cities are
            // ranked by pips alone.
            bool[] all = { true, true, true, true, true };
            return Best(builds.Count, i => builds[i].playerSeat == seat && builds[i].level == 1 ? SpotValue(builds[i], all) : (int?)null);
        }

        //建筑点的价值：相邻地块点数的概率，加上自己还没有产出的资源种类
        int SpotValue(BuildControl build, bool[] produced)
        {
            // The array is cloned so the caller's array stays unchanged, and a second hex of the
            // same new type does not earn the bonus twice.
            bool[] seen = (bool[])produced.Clone();
            int value = 0;
            foreach (PiceCoontrol pice in build.piceCoontrols)
            {
                if (pice.resourceType == 0) continue;
                // Example: a vertex on wood 6 (new type), brick 8 (already produced) and the
                // desert scores 2*5+3 + 2*5 = 23.
                value += 2 * Pips(pice.num);
                if (!seen[pice.resourceType - 1]) value += 3;
                seen[pice.resourceType - 1] = true;
            }
            return value;
        }

        //道路一端的价值：这端能建房计两倍，否则看再隔一条路的可建点；别人的建筑挡住时为 0
        int EndValue(BuildControl end, int seat, bool[] produced)
        {
            if (end.playerSeat != -1 && end.playerSeat != seat) return 0;
            // A free end counts double, so a spot reachable now beats one a further road away.
            int value = Free(end) ? 2 * SpotValue(end, produced) : 0;
            foreach (BuildControl next in end.buildControls)
            {
                if (Free(next)) value = Math.Max(value, SpotValue(next, produced));
            }
            return value;
        }

        //空点且相邻没有建筑（间隔规则）
        bool Free(BuildControl build)
        {
            // Only levels are checked, not owners, so any building on the vertex or a neighbour
            // blocks it.
            return build.level == 0 && build.buildControls.All(next => next.level == 0);
        }

        //自己的建筑已经产出的资源种类
        bool[] Produced(GameControl gameControl, int seat)
        {
            bool[] produced = new bool[5];
            foreach (BuildControl build in gameControl.buildControls)
            {
                if (build.playerSeat != seat) continue;
                foreach (PiceCoontrol pice in build.piceCoontrols)
                {
                    // Deserts (type 0) have no index and are skipped.
                    if (pice.resourceType != 0) produced[pice.resourceType - 1] = true;
                }
            }
            return produced;
        }

        bool HasBuildSpot(GameControl gameControl, int seat)
        {
            return gameControl.buildControls.Any(build => gameControl.JudgeCanBuild(seat, build));
        }

        bool HasRoad(GameControl gameControl, int seat)
        {
            return gameControl.roadControls.Any(road => gameControl.JudgeCanRoad(seat, road));
        }

        bool HasCards(GameControl gameControl)
        {
            return gameControl.gameCards != null && gameControl.gameCards.Count > 0;
        }

        bool RobberOnSeat(GameControl gameControl, int seat)
        {
            // A negative position means the robber is not on any hex.
            if (gameControl.RobberPosition < 0) return false;
            return gameControl.piceCoontrols[gameControl.RobberPosition].buildControls.Any(build => build.playerSeat == seat);
        }

        //别的玩家手上某种资源（下标）的合计
        int OthersHold(GameControl gameControl, int seat, int type)
        {
            int sum = 0;
            for (int i = 0; i < gameControl.playerControls.Count; i++)
            {
                if (i != seat) sum += Have(gameControl.playerControls[i])[type];
            }
            return sum;
        }

        static int[] Have(CatanPlayerControl pc)
        {
            return new int[] { pc.wood, pc.brick, pc.sheep, pc.rice, pc.stone };
        }

        static int Deficit(int[] have, int[] cost)
        {
            int sum = 0;
            for (int t = 0; t < 5; t++)
            {
                sum += Math.Max(0, cost[t] - have[t]);
            }
            return sum;
        }

        //点数在 36 种骰子组合中出现的次数，沙漠（0）为 0
        static int Pips(int num)
        {
            // Example: 7 gives 6, 6 and 8 give 5, 2 and 12 give 1, and 0 gives 0.
            return num < 2 || num > 12 ? 0 : 6 - Math.Abs(7 - num);
        }

        //0..count-1 中分数最高的（分数为 null 的不算，都不算时 -1）；同分时用引擎的（可设种子的）随机数挑一个
        static int Best(int count, Func<int, int?> score)
        {
            List<int> best = new List<int>();
            // Starting at int.MinValue lets negative scores, such as robber hexes next to own
            // buildings, still be chosen.
            int bestScore = int.MinValue;
            for (int i = 0; i < count; i++)
            {
                int? s = score(i);
                if (s == null) continue;
                if (s > bestScore)
                {
                    best.Clear();
                    bestScore = s.Value;
                }
                // Equal scores accumulate in the list, and a new maximum clears it first.
                if (s == bestScore) best.Add(i);
            }
            if (best.Count == 0) return -1;
            // UnityEngine.Random is used, so the choice follows the engine's seed.
            return best.Count == 1 ? best[0] : best[Random.Range(0, best.Count)];
        }
    }
}
