/*
 * Tests the board rules of the single game by dealing a game from seed 1, running the engine for
 * two seconds, then forcing the private init state by reflection and writing pieces straight into
 * the build, road and player controls. The helpers call private GameControl methods by name and
 * list which of the 54 vertices and 72 roads the public judge methods accept. Each test places
 * pieces, then asserts on those lists, road lengths, flag holders and scores. NewGame, Engine, Get
 * and Give come in through the static import of CatanSingleTests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CatanIsland;
using UnityEngine;
using Xunit;
using static CatanSingleTests;

/// <summary>
/// The rules the single game rests on, called on the dealt board of a game (seed 1) that waits for the
/// player's first settlement, with the pieces placed directly.
/// </summary>
public class CatanRulesTests
{
    static GameControl Board(int state)
    {
        GameControl gc = NewGame(1);
        Engine.Run(2f);
        // The state is written after the engine run. The tests below use 1 for the opening and 2
        // for normal play.
        typeof(GameControl).GetField("gameInitState", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gc, state);
        return gc;
    }

    static object Call(GameControl gc, string method, params object[] args)
    {
        // Only non-public instance methods are found. A wrong name makes GetMethod return null and
        // the Invoke call throw.
        return typeof(GameControl).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gc, args);
    }

    static void Settle(GameControl gc, int seat, params int[] vertices)
    {
        foreach (int v in vertices)
        {
            // No rule is checked here, so a test can place a settlement the judge would refuse.
            gc.buildControls[v].level = 1;
            gc.buildControls[v].playerSeat = seat;
            gc.playerControls[seat].Builded1Num++;
        }
    }

    static void Roads(GameControl gc, int seat, params int[] roads)
    {
        foreach (int r in roads)
        {
            gc.roadControls[r].playerSeat = seat;
            // Indices are not checked for connection or repeats, and a repeated index would be
            // added to the list twice.
            gc.playerControls[seat].buildedRoadsList.Add(gc.roadControls[r]);
            gc.playerControls[seat].RoadedNum++;
        }
    }

    static List<int> Buildable(GameControl gc, int seat)
    {
        // Results come out in ascending index order, so they can be compared with sorted lists.
        return Enumerable.Range(0, 54).Where(v => gc.JudgeCanBuild(seat, gc.buildControls[v])).ToList();
    }

    static List<int> Roadable(GameControl gc, int seat)
    {
        return Enumerable.Range(0, 72).Where(r => gc.JudgeCanRoad(seat, gc.roadControls[r])).ToList();
    }

    static int[] Scores(GameControl gc, string flag)
    {
        // The first entry is the seat read from the named private field, then each player's score.
        // For example, {1, 0, 2, 0} means seat 1 holds the flag worth 2 points.
        return new[] { Get<int>(gc, flag) }.Concat(gc.playerControls.Select(p => p.score)).ToArray();
    }

    [Fact]
    public void SettlementsKeepTheirDistanceAndRoadsConnect()
    {
        // Opening: anywhere two steps from every building; the second road at the new settlement only.
        GameControl gc = Board(1);
        Settle(gc, 1, 23);
        // 54 vertices less 23 and its neighbours 17, 18 and 29 leaves 50.
        Assert.Equal(50, Buildable(gc, 0).Count);
        Assert.Empty(Buildable(gc, 0).Intersect(new[] { 23, 17, 18, 29 }));
        Settle(gc, 0, 12, 30);
        Roads(gc, 0, 19); // 12-17
        // No road is offered at 12 or 17, only at 30, the settlement still without a road.
        Assert.Equal(new List<int> { 36, 44, 45 }, Roadable(gc, 0));

        // Normal play: settlements only at one's own roads; roads stop at another player's building.
        gc = Board(2);
        Settle(gc, 0, 23);
        Assert.Empty(Buildable(gc, 0));
        Roads(gc, 0, 27, 28); // 23-18-24
        // Vertex 18 is next to the settlement at 23, so only 24 remains.
        Assert.Equal(new List<int> { 24 }, Buildable(gc, 0));
        Settle(gc, 1, 24);
        Assert.Equal(new List<int> { 20, 26, 35 }, Roadable(gc, 0));
        Assert.Equal(new List<int> { 29, 36 }, Roadable(gc, 1));
    }

    [Fact]
    public void TheRoadLengthIsTheLongestPathAndAnotherPlayersSettlementCutsIt()
    {
        GameControl gc = Board(2);
        // ComputeRoadLength returns the roads on the longest path, so the count is the length.
        System.Func<int> length = () => ((List<RoadControl>)Call(gc, "ComputeRoadLength", 0)).Count;
        Roads(gc, 0, 26, 27, 28, 29, 20, 13); // 17-23-18-24-19, and 18-13-8 branching off at 18
        // The branch 8-13-18 adds no length, since 8-13-18-24-19 is also 4.
        Assert.Equal(4, length());
        Roads(gc, 0, 30); // 19-25
        Assert.Equal(5, length());
        Settle(gc, 0, 24);
        // An own settlement on the path does not cut it.
        Assert.Equal(5, length());
        Settle(gc, 1, 18);
        // The cut at 18 leaves pieces of 2, 2 and 3 roads.
        Assert.Equal(3, length()); // 18-24-19-25
    }

    [Fact]
    public void TheLongestRoadAndLargestArmyFlagsMoveToWhoeverHasMore()
    {
        GameControl gc = Board(2);
        System.Action refresh = () =>
        {
            // Running three seconds lets the flag finish moving before the positions are compared.
            Call(gc, "RefreshPlayerRoadLengthAndComputeLongestRoadPlayerSeat", false, null);
            Engine.Run(3f);
        };
        Roads(gc, 0, 26, 27, 28, 29); // 17-23-18-24-19: 4
        Roads(gc, 1, 62, 66, 67, 68, 69); // 43-47-51-48-52-49: 5
        refresh();
        Assert.Equal(new[] { 1, 0, 2, 0 }, Scores(gc, "roadLongestSeat"));
        Assert.Equal(gc.playerControls[1].roadFlag.transform.position, gc.RoadFlag.transform.position);
        Roads(gc, 0, 30); // 5: a tie keeps the flag
        refresh();
        Assert.Equal(new[] { 1, 0, 2, 0 }, Scores(gc, "roadLongestSeat"));
        Roads(gc, 0, 31); // 6
        refresh();
        Assert.Equal(new[] { 0, 2, 0, 0 }, Scores(gc, "roadLongestSeat"));
        Settle(gc, 2, 18); // cut into 2 and 4: back to seat 1
        refresh();
        Assert.Equal(new[] { 1, 0, 2, 0 }, Scores(gc, "roadLongestSeat"));
        // Seat 1 is split into 2 and 3 roads, and seat 0 into 2 and 4, so the flag is hidden and
        // its seat is -1.
        Settle(gc, 2, 51); // nobody has 5
        refresh();
        Assert.Equal(new[] { -1, 0, 0, 0 }, Scores(gc, "roadLongestSeat"));
        Assert.False(gc.RoadFlag.activeSelf);

        // Knights: 3 at least, and more than the holder (seat 1 plays its 2nd and 3rd, seat 2 its 3rd and 4th).
        gc.playerControls[1].riderNum = 1;
        gc.playerControls[2].riderNum = 2;
        // Each play raises the count by one. Seat 1 reaches 3 and takes the flag, seat 2's 3 only
        // ties, and seat 2's 4 takes it.
        int[] seats = { 1, 1, 2, 2 }, holders = { -1, 1, 1, 2 };
        for (int i = 0; i < 4; i++)
        {
            // Card index 2 is the knight card in this test.
            gc.ClickUseCard(null, seats[i], 2);
            Engine.Run(2f);
            Assert.Equal(holders[i], Get<int>(gc, "riderSeat"));
        }
        Assert.Equal(new[] { 2, 0, 0, 2 }, Scores(gc, "riderSeat"));
        Assert.Equal(gc.playerControls[2].riderFlag.transform.position, gc.RiderFlag.transform.position);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheComputerMovesTheRobberRobsOnlyWhereItCanAndDropsExactlyHalf()
    {
        GameControl gc = Board(2);
        CatanAIControl ai = CatanAIControl.Instance();
        Settle(gc, 0, 23);
        Settle(gc, 1, 12, 30);
        for (int h = 0; h < 19; h++)
        {
            gc.RobberPosition = h;
            // The computer never picks the hex the robber already stands on.
            Assert.NotEqual(h, ai.ComputePlaceTheRobe(gc, 1));
        }
        // Hex 0 holds only seat 1's own 12, hex 6 nothing, hex 4 the 12 and the player's 23 (no cards yet).
        Give(gc.playerControls[0], 0, 0, 0, 0, 0);
        Give(gc.playerControls[1], 1, 0, 0, 0, 0);
        // Give takes counts per resource type 1 to 5, as the check on the drops reads them.
        Assert.Equal(new[] { -1, -1, -1 }, new[] { 0, 6, 4 }.Select(h => ai.ComputeRobePlayer(gc, h, 1)));
        Give(gc.playerControls[0], 0, 1, 0, 0, 0);
        // Once seat 0 holds a card, hex 4 yields a victim.
        Assert.Equal(0, ai.ComputeRobePlayer(gc, 4, 1));

        foreach (int[] hand in new[] { new[] { 8, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 1 }, new[] { 0, 1, 6, 0, 6 } })
        {
            Give(gc.playerControls[2], hand[0], hand[1], hand[2], hand[3], hand[4]);
            List<int> drops = ai.ComputeDropCards(gc, 2);
            // Integer halving gives 8→4, 9→4 and 13→6.
            Assert.Equal(hand.Sum() / 2, drops.Count);
            Assert.All(Enumerable.Range(1, 5), t => Assert.True(drops.Count(d => d == t) <= hand[t - 1]));
        }
    }
}
