using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CatanIsland;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// CatanIsland against the computer: the jobs of a single game, played through the scene's clicks
/// (seed 1: the player is seat 0 and the desert is hex 18; the player's opening is 23 and 30, the
/// computer seats take 12 and 31, 34 and 44).
/// </summary>
public class CatanSingleTests
{
    internal const string Btn = "Canvas/Buttons/Btn_", Buy = "Canvas/BuyResource/", Choose = "Canvas/ChooseResource/", Sure = "Canvas/Sure/Btn_Sure";

    // What the hall's AI button (HallDlg.OnClick_AIGame) sets, then the Switch scene loads CatanIsland.
    internal static GameControl NewGame(int seed)
    {
        GameSettingControl.Instance().playerNum = 3;
        SwitchScene.nextSceneName = "CatanIsland";
        HostApp.Start(new HostApp.Options { scene = "Switch", seed = seed });
        return Object.FindObjectOfType<GameControl>();
    }

    internal static void Click(params string[] paths)
    {
        foreach (string path in paths)
        {
            Assert.Equal("", HostApp.Execute("click " + path));
        }
    }

    internal static bool Enabled(string path)
    {
        GameObject go = HostApp.Find(path);
        return go.activeInHierarchy && go.GetComponent<Button>().interactable;
    }

    // The highlighted pieces: the shown children of a tag layer (PiceTags, BuildTags, RoadTags).
    internal static List<int> Tags(string layer)
    {
        Transform t = HostApp.Find("Board/" + layer).transform;
        return Enumerable.Range(0, t.childCount).Where(i => t.GetChild(i).gameObject.activeSelf).ToList();
    }

    internal static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    // Clicks a highlighted board piece (Pices, Builds, Roads) and confirms.
    internal static void Pick(string pieces, int i)
    {
        Assert.Contains(i, Tags(pieces.TrimEnd('s') + "Tags"));
        Click("Board/" + pieces + "/" + i, Sure);
    }

    // The opening: the player's settlements at b1 and b2, each with the first offered road, until the first roll.
    internal static void Opening(int b1, int b2)
    {
        foreach (int b in new[] { b1, b2 })
        {
            Assert.True(Engine.RunUntil(() => Tags("BuildTags").Count > 0, 60));
            Pick("Builds", b);
            Assert.True(Engine.RunUntil(() => Tags("RoadTags").Count > 0, 10));
            Pick("Roads", Tags("RoadTags")[0]);
        }
        Assert.True(Engine.RunUntil(() => Enabled(Btn + "Dice"), 60));
    }

    // Rolls the given sum: the engine's random numbers are seeded so that the two dice give it.
    internal static void Roll(int sum)
    {
        int seed = 0;
        do
        {
            Random.InitState(++seed);
        }
        while (Random.Range(1, 7) + Random.Range(1, 7) != sum);
        Random.InitState(seed);
        Click(Btn + "Dice");
        Engine.Run(5f);
    }

    internal static void Give(CatanPlayerControl p, int wood, int brick, int sheep, int rice, int stone)
    {
        p.wood = wood;
        p.brick = brick;
        p.sheep = sheep;
        p.rice = rice;
        p.stone = stone;
    }

    internal static int[] Hand(CatanPlayerControl p)
    {
        return new[] { p.wood, p.brick, p.sheep, p.rice, p.stone };
    }

    // Until the player rolls again, with the seats whose turn it was.
    static List<int> OthersPlay(GameControl gc)
    {
        List<int> turns = new List<int>();
        Assert.True(Engine.RunUntil(() =>
        {
            if (turns.Count == 0 || turns.Last() != gc.turnSeat) turns.Add(gc.turnSeat);
            return Enabled(Btn + "Dice");
        }, 300));
        return turns;
    }

    [Fact]
    public void TheHallsAiButtonDealsTheMapAndRunsTheOpeningRoundsInSnakeOrder()
    {
        HostApp.Start(new HostApp.Options { seed = 5 });
        Assert.Equal("Hall", Engine.ActiveScene);
        Click("Canvas/Hall/RightSide/ButtonAIGame");
        Assert.Equal("CatanIsland", Engine.ActiveScene);
        GameControl gc = Object.FindObjectOfType<GameControl>();
        Assert.Equal(new[] { 3, 1 }, new[] { gc.playerControls.Count, gc.meSeat });
        Engine.Run(1f);
        // 19 hexes, 18 numbers (none on the desert), the robber on the desert
        Assert.All(gc.Pices, p => Assert.Equal(1, p.childCount));
        int desert = gc.piceCoontrols.FindIndex(p => p.resourceType == 0);
        Assert.Equal(Enumerable.Range(0, 19).Where(h => h != desert), Enumerable.Range(0, 19).Where(h => gc.Nums[h].childCount == 1));
        Assert.Equal(new[] { 4, 3, 4, 4, 3 }, Enumerable.Range(1, 5).Select(t => gc.piceCoontrols.Count(p => p.resourceType == t)));
        Assert.Equal(desert, gc.RobberPosition);
        Assert.Equal(gc.Pices[desert].localPosition.x, gc.Robber.transform.localPosition.x, 3);

        // Settlements in snake order; the player clicks the highlighted spots and confirms.
        List<int> order = new List<int>();
        List<int>[] spots = { new List<int>(), new List<int>(), new List<int>() };
        for (int frame = 0; order.Count < 6 && frame < 5000; frame++)
        {
            Engine.Step(HostApp.FrameTime);
            foreach (BuildControl b in gc.buildControls.Where(b => b.level == 1 && !spots[b.playerSeat].Contains(gc.buildControls.IndexOf(b))))
            {
                spots[b.playerSeat].Add(gc.buildControls.IndexOf(b));
                order.Add(b.playerSeat);
            }
            if (Tags("BuildTags").Count > 0)
            {
                Assert.Equal("请点击放置建筑!", gc.text_toast.text);
                Pick("Builds", Tags("BuildTags").Last());
            }
            if (Tags("RoadTags").Count > 0)
            {
                Pick("Roads", Tags("RoadTags")[0]);
            }
        }
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 0 }, order);
        Assert.True(Engine.RunUntil(() => Get<int>(gc, "gameInitState") == 2, 10));
        Engine.Run(1f);
        for (int s = 0; s < 3; s++)
        {
            CatanPlayerControl p = gc.playerControls[s];
            Assert.Equal(new[] { 2, 2 }, new[] { p.RoadedNum, p.score });
            // Only the second settlement pays: one of each resource of its hexes.
            int[] paid = new int[5];
            foreach (PiceCoontrol hex in gc.buildControls[spots[s][1]].piceCoontrols.Where(h => h.resourceType != 0))
            {
                paid[hex.resourceType - 1]++;
            }
            Assert.Equal(paid, Hand(p));
        }
        Assert.Equal(Hand(gc.playerControls[1]).Select(n => n.ToString()), new[] { gc.woodLabel, gc.brickLabel, gc.sheepLabel, gc.riceLabel, gc.stoneLabel }.Select(t => t.text));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATurnRollsProducesTradesBuildsBuysAndEnds()
    {
        GameControl gc = NewGame(1);
        Opening(23, 30);
        CatanPlayerControl me = gc.playerControls[0], seat2 = gc.playerControls[2];
        Give(me, 6, 0, 2, 4, 3);
        Give(seat2, 0, 0, 0, 0, 0);
        // 11: hex 9 (brick) pays both settlements of the player, hex 16 (rice) the settlement 44.
        Roll(11);
        Assert.Equal(new[] { 6, 2, 2, 4, 3 }, Hand(me));
        Assert.Equal(new[] { 0, 0, 0, 1, 0 }, Hand(seat2));

        // The bank at 4:1 (no port): four wood for a stone.
        Click(Btn + "Bank", Buy + "Bank/Stone", Buy + "Own/Wood");
        Assert.Equal("4:1", gc.buyResourceControl.text_percent.text);
        Click(Buy + "Btn_Sure");
        Engine.Run(4f);
        Assert.Equal(new[] { 2, 2, 2, 4, 4 }, Hand(me));

        Click(Btn + "road");
        Pick("Roads", 29);
        Engine.Run(3f);
        Assert.Equal(new[] { 0, 1 }, new[] { gc.roadControls[29].playerSeat, gc.roadControls[29].transform.childCount });

        // A pending action is cancelled: nothing is built and the spots stay offered.
        Click(Btn + "build", "Board/Builds/19", "Canvas/Sure/Btn_Cancel");
        Assert.False(gc.view_Sure.activeSelf);
        Assert.Equal(0, gc.buildControls[19].level);
        Pick("Builds", 19);
        Engine.Run(4f);
        Assert.Equal(new[] { 0, 1, 1 }, new[] { gc.buildControls[19].playerSeat, gc.buildControls[19].level, gc.buildControls[19].transform.childCount });

        Click(Btn + "levelUpBuild");
        Assert.Equal(new List<int> { 19, 23, 30 }, Tags("BuildTags"));
        Pick("Builds", 23);
        Engine.Run(4f);
        Assert.Equal(2, gc.buildControls[23].level);
        Assert.Equal("city0(Clone)", gc.buildControls[23].transform.GetChild(0).name);

        Click(Btn + "BuyCard", Sure);
        Engine.Run(4f);
        Assert.False(me.cards.Single().canUse);
        Assert.Equal(24, gc.gameCards.Count);

        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Hand(me));
        Assert.Equal("得分 4", me.scoreLabel.text);
        Assert.Equal(new[] { "12", "3", "3", "24" }, new[] { gc.text_roadNum, gc.text_build1Num, gc.text_build2Num, gc.CardsNum }.Select(t => t.text));
        Assert.DoesNotContain(new[] { "road", "build", "levelUpBuild", "BuyCard" }, b => Enabled(Btn + b));

        // End of turn: the computer seats play theirs, then the player rolls again and may use the card.
        Click(Btn + "FinishAction");
        Assert.Equal(new[] { 0, 1, 2, 0 }, OthersPlay(gc));
        Assert.True(me.cards[0].canUse);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASevenMakesBigHandsDiscardHalfThenTheRobberMovesAndRobs()
    {
        GameControl gc = NewGame(1);
        Opening(23, 30);
        CatanPlayerControl me = gc.playerControls[0], seat1 = gc.playerControls[1], seat2 = gc.playerControls[2];
        Give(me, 5, 4, 0, 0, 0);
        Give(seat1, 2, 2, 2, 2, 0);
        Give(seat2, 2, 2, 2, 1, 0);
        Roll(7);
        // The player discards 4 of 9 through the chooser; seat 1 drops 4 of 8 by itself; seat 2 keeps its 7.
        Assert.Equal("请弃掉4张资源", gc.chooseResourceControl.text_info.text);
        Assert.Equal(new[] { 4, 7 }, new[] { seat1.ResourceCount, seat2.ResourceCount });
        Assert.Empty(Tags("PiceTags"));
        Click(Choose + "Hand/Wood", Choose + "Hand/Wood", Choose + "Hand/Wood");
        Assert.False(Enabled(Choose + "Btn_Sure"));
        Click(Choose + "Hand/Brick", Choose + "Btn_Sure");
        Engine.Run(2f);
        Assert.Equal(new[] { 2, 3, 0, 0, 0 }, Hand(me));

        // The robber goes anywhere but where it stands; hex 4 touches seat 1's 12 and the player's 23.
        Assert.Equal(Enumerable.Range(0, 18), Tags("PiceTags"));
        Pick("Pices", 4);
        Engine.Run(2f);
        Assert.Equal(gc.Pices[4].localPosition.x, gc.Robber.transform.localPosition.x, 3);
        Assert.Equal(new List<int> { 12, 23 }, Tags("BuildTags"));
        Pick("Builds", 12);
        Engine.Run(2f);
        Assert.Equal(new[] { 6, 3 }, new[] { me.ResourceCount, seat1.ResourceCount });
        Assert.True(Enabled(Btn + "FinishAction"));

        // The robbed hex produces nothing.
        Click(Btn + "FinishAction");
        OthersPlay(gc);
        int[] before = Hand(me);
        Assert.Equal(4, gc.RobberPosition);
        Roll(4);
        Assert.Equal(before, Hand(me));
        Assert.Empty(Engine.Exceptions);
    }

    // Uses the card at index in the carousel.
    static void UseCard(CatanPlayerControl me, int index)
    {
        me.ChangeCardStatus(true); // as on a new turn: the cards held are usable
        Click(Btn + "UseCards");
        for (int i = 0; i < index; i++)
        {
            Click("Canvas/UseCard/Btn_Right");
        }
        Click("Canvas/UseCard/Btn_Sure");
        Engine.Run(2f);
    }

    [Fact]
    public void EachDevelopmentCardDoesItsWork()
    {
        GameControl gc = NewGame(1);
        Opening(23, 30);
        CatanPlayerControl me = gc.playerControls[0], seat1 = gc.playerControls[1], seat2 = gc.playerControls[2];
        Roll(2); // hex 6 pays nobody
        me.cards = new[] { 1, 2, 3, 4 }.Select(t => new CardBean { cardType = t }).ToList();
        me.riderNum = 2;
        int[] hand = Hand(me);

        // Road building: two free roads.
        UseCard(me, 0);
        Pick("Roads", 27);
        Engine.Run(2f);
        Pick("Roads", 28);
        Engine.Run(3f);
        Assert.Equal(new[] { 4, 4 }, new[] { me.RoadedNum, me.roadLength });
        Assert.Equal(hand, Hand(me));
        Assert.Empty(Tags("RoadTags"));

        // Knight: the third brings the largest army (2 points), then the robber moves and robs.
        Give(seat2, 0, 0, 3, 0, 0);
        UseCard(me, 0);
        Engine.Run(2f);
        Assert.Equal(new[] { 3, 4 }, new[] { me.riderNum, me.score });
        Assert.Equal(me.riderFlag.transform.position, gc.RiderFlag.transform.position);
        Pick("Pices", 8);
        Engine.Run(2f);
        Assert.Equal(new List<int> { 23, 34 }, Tags("BuildTags"));
        Pick("Builds", 34);
        Engine.Run(2f);
        Assert.Equal(new[] { 8, hand[2] + 1, 2 }, new[] { gc.RobberPosition, me.sheep, seat2.sheep });

        // Monopoly (the second card of two): every sheep of the others. A pick shows its digit; a
        // cancel puts nothing on the hand's buttons, which monopoly never took from.
        Give(seat1, 1, 0, 2, 0, 0);
        UseCard(me, 1);
        Assert.Equal("垄断", gc.chooseResourceControl.text_info.text);
        Click(Choose + "Hand/Sheep");
        Assert.Single(HostApp.Find(Choose + "Chosen/Sheep/Num").transform.Cast<Transform>());
        Click(Choose + "Btn_Cancel");
        Assert.Equal("0", HostApp.Find(Choose + "Hand/Sheep/Text").GetComponent<Text>().text);
        Click(Choose + "Hand/Sheep", Choose + "Btn_Sure");
        Engine.Run(3f);
        Assert.Equal(new[] { hand[2] + 5, 0, 0 }, new[] { me.sheep, seat1.sheep, seat2.sheep });

        // Year of plenty: two resources of the player's choice.
        UseCard(me, 0);
        Assert.Equal("丰收", gc.chooseResourceControl.text_info.text);
        Click(Choose + "Hand/Stone", Choose + "Hand/Stone", Choose + "Btn_Sure");
        Engine.Run(3f);
        Assert.Equal(hand[4] + 2, me.stone);
        Assert.Empty(me.cards);
        Assert.Empty(gc.layer_adder.transform.Cast<Transform>());
        Assert.True(Enabled(Btn + "FinishAction"));

        // Eight cards: the carousel keeps their order both ways, and closing it leaves no card behind.
        me.cards = Enumerable.Range(0, 8).Select(i => new CardBean { cardType = 5 }).ToList();
        Click(Btn + "UseCards");
        foreach (string b in new[] { "Right", "Left", "Right", "Right", "Right", "Right", "Right", "Left", "Right", "Left", "Left" })
        {
            Click("Canvas/UseCard/Btn_" + b);
        }
        for (int i = 0; i < 7; i++)
        {
            Assert.Same(me.cards[i], gc.useCardControl.showCardViews[i].GetChild(0).GetComponent<CardControl>().cardBean);
        }
        Click("Canvas/UseCard/Btn_Close");
        Assert.Empty(Engine.Roots().SelectMany(r => r.GetComponentsInChildren<CardControl>(true)));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SettlementsOnPortsTradeAtThreeAndTwoToOne()
    {
        GameControl gc = NewGame(1);
        Opening(0, 1); // 0: the 3:1 port, 1: the sheep port
        CatanPlayerControl me = gc.playerControls[0];
        Assert.Equal(new List<int> { 6, 3 }, me.reachPorts);
        Roll(2);
        Give(me, 3, 1, 2, 0, 0);
        Click(Btn + "Bank");
        Assert.Equal(new[] { false, false, true, false, false, true, true }, gc.buyResourceControl.chooseIcons.Select(c => c.activeSelf));
        // One brick is too few at any rate: the click is ignored.
        Click(Buy + "Bank/Stone", Buy + "Own/Brick");
        Assert.False(Enabled(Buy + "Btn_Sure"));
        Click(Buy + "Own/Wood");
        Assert.Equal("3:1", gc.buyResourceControl.text_percent.text);
        Click(Buy + "Btn_Sure");
        Engine.Run(4f);
        Assert.Equal(new[] { 0, 1, 2, 0, 1 }, Hand(me));

        Click(Btn + "Bank", Buy + "Bank/Rice", Buy + "Own/Sheep");
        Assert.Equal("2:1", gc.buyResourceControl.text_percent.text);
        Click(Buy + "Btn_Sure");
        Engine.Run(4f);
        Assert.Equal(new[] { 0, 1, 0, 1, 1 }, Hand(me));
        Assert.Equal("1", gc.riceLabel.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ComputerSeatsPlayWholeTurnsAndALongestRoadOfFiveTakesTheFlag()
    {
        GameControl gc = NewGame(1);
        Opening(23, 30);
        CatanPlayerControl me = gc.playerControls[0], seat1 = gc.playerControls[1];
        Roll(2);
        // Roads 27, 28 join the opening roads 26 and 36 into 4; road 44 makes 5.
        Give(me, 3, 3, 0, 0, 0);
        foreach (int r in new[] { 27, 28, 44 })
        {
            Click(Btn + "road");
            Pick("Roads", r);
            Engine.Run(4f);
            Assert.Equal(r == 44, gc.RoadFlag.activeSelf);
        }
        Engine.Run(1f);
        Assert.Equal("道路 5", me.roadCountLabel.text);
        Assert.Equal(me.roadFlag.transform.position, gc.RoadFlag.transform.position);
        Assert.Equal(4, me.score);

        // Seat 1 rolls, builds a road, a settlement and a road with what it holds and ends; then seat 2.
        Give(seat1, 3, 3, 1, 1, 0);
        Click(Btn + "FinishAction");
        bool rolled = false;
        Assert.True(Engine.RunUntil(() => rolled |= gc.turnSeat == 1 && gc.dice1.gameObject.activeSelf, 10));
        Assert.Equal(new[] { 1, 2, 0 }, OthersPlay(gc));
        Assert.Equal(new[] { 4, 3, 3 }, new[] { seat1.RoadedNum, seat1.Builded1Num, seat1.score });
        Assert.Equal(3, gc.playerControls[2].RoadedNum);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TenPointsEndTheGameContinueDealsANewBoardExitGoesToTheHall()
    {
        GameControl gc = NewGame(1);
        Opening(23, 53); // 53 touches only the desert: nothing paid, the player still places the road
        CatanPlayerControl me = gc.playerControls[0], seat1 = gc.playerControls[1];
        Assert.Equal(new[] { 0, 2 }, new[] { me.ResourceCount, me.RoadedNum });
        // Eight points on the board and a victory point card: the city makes ten.
        me.score = 8;
        me.cards.Add(new CardBean { cardType = 5 });
        seat1.cards.Add(new CardBean { cardType = 9 });
        Give(me, 0, 0, 0, 2, 3);
        Roll(2);
        Click(Btn + "levelUpBuild");
        Pick("Builds", 23);
        Assert.True(Engine.RunUntil(() => gc.View_GameOver.activeSelf, 10));
        Assert.Equal(PlayerActionState.GameOver, Get<PlayerActionState>(gc, "actionState"));
        // The score cards at their holders' seats, the ranking by all points, the time and rounds.
        List<Transform> shown = gc.layer_adder.transform.Cast<Transform>().Where(t => t.name == "useCard(Clone)").ToList();
        Assert.Equal(new[] { me.dices.position.x + 20, seat1.dices.position.x + 20 }, shown.Select(t => t.position.x));
        Assert.Equal("得分 3", seat1.scoreLabel.text);
        Assert.Equal(new[] { "玩家1001 10分", "机器人2号 3分", "机器人3号 2分" }, Enumerable.Range(0, 3).Select(i => gc.nicknames[i].text + " " + gc.scores[i].text));
        Assert.False(gc.scoreBoxs[3].activeSelf || gc.scoreBoxs[4].activeSelf);
        Assert.Matches("^本局游戏历时.*3轮次$", gc.text_useTime.text);
        Assert.False(Enabled(Btn + "FinishAction"));

        // Continue: a reset board and a new deal.
        Click("Canvas/GameOver/Btn_Continue");
        Assert.False(gc.View_GameOver.activeSelf);
        Assert.All(gc.buildControls, b => Assert.Equal(new[] { 0, -1, 0 }, new[] { b.level, b.playerSeat, b.transform.childCount }));
        Assert.All(gc.roadControls, r => Assert.Equal(new[] { -1, 0 }, new[] { r.playerSeat, r.transform.childCount }));
        Assert.All(gc.playerControls, p => Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { p.allScore, p.ResourceCount, p.RoadedNum, p.skin.childCount - p.skinUrlList.Count }));
        Assert.Equal(new[] { "15", "5", "4", "25" }, new[] { gc.text_roadNum, gc.text_build1Num, gc.text_build2Num, gc.CardsNum }.Select(t => t.text));
        Assert.Equal(new[] { 25, 0 }, new[] { gc.gameCards.Count, gc.layer_adder.transform.childCount });
        Assert.All(gc.Pices, p => Assert.Equal(1, p.childCount));
        Assert.Equal(gc.piceCoontrols.FindIndex(p => p.resourceType == 0), gc.RobberPosition);

        // This game ends at its first settlement; Exit goes back to the hall.
        gc.playerControls[gc.meSeat].score = 9;
        Assert.True(Engine.RunUntil(() => Tags("BuildTags").Count > 0, 60));
        Pick("Builds", Tags("BuildTags")[0]);
        Assert.True(Engine.RunUntil(() => gc.View_GameOver.activeSelf, 10));
        Assert.Empty(Engine.Exceptions);
        Click("Canvas/GameOver/Btn_Exit");
        Assert.Equal("Hall", Engine.ActiveScene);
    }

    [Fact]
    public void SpotsBreakingTheDistanceRuleAreNotOfferedAndUnaffordableButtonsStayDisabled()
    {
        NewGame(1);
        Assert.True(Engine.RunUntil(() => Tags("BuildTags").Count > 0, 60));
        Assert.Equal("disabled: Canvas/Buttons/Btn_build\n", HostApp.Execute("click Canvas/Buttons/Btn_build"));
        Assert.Equal(54, Tags("BuildTags").Count);
        Pick("Builds", 23);
        Assert.True(Engine.RunUntil(() => Tags("RoadTags").Count > 0, 10));
        Pick("Roads", 26);
        // Back to the player after 12, 34, 44, 31: those and their neighbours are not offered.
        Assert.True(Engine.RunUntil(() => Tags("BuildTags").Count > 0, 60));
        Assert.Equal(37, Tags("BuildTags").Count);
        Assert.Empty(Tags("BuildTags").Intersect(new[] { 12, 7, 8, 17, 23, 18, 29, 31, 25, 36, 37, 34, 28, 39, 44, 40, 48 }));
        Pick("Builds", 30);
        Assert.True(Engine.RunUntil(() => Tags("RoadTags").Count > 0, 10));
        Pick("Roads", 36);
        Assert.True(Engine.RunUntil(() => Enabled(Btn + "Dice"), 60));

        // Wood, brick and rice: only a road is affordable.
        Roll(2);
        foreach (string b in new[] { "build", "levelUpBuild", "BuyCard" })
        {
            Assert.Equal("disabled: " + Btn + b + "\n", HostApp.Execute("click " + Btn + b));
        }
        Assert.True(Enabled(Btn + "road"));
        Assert.Empty(Engine.Exceptions);
    }
}
