/*
 * Checks sea levels: the player cannot walk on open ~ sea, boxes that stand wholly over it sink
 * and show as _, and pushes made from = platforms drive the player across the water.
 */
using Xunit;

public class SeaTests
{
    [Fact]
    public void ThePlayerWalksOnLandAndOnASunkBoxButNotOnOpenSea()
    {
        Game game = Scenes.Play("sea", "#######\n#PB...#\n#######", "p......\n...~~..\n.......");

        // The box sinks on the first sea cell, the player walks onto it, and the third step, onto
        // open sea, is refused.
        game.Run("right", "right", "right");
        Assert.Equal("#######\n#..P~.#\n#######", game.Grid());
        Assert.Equal("#######\n#.P_~.#\n#######", game.Run("left").Grid());
    }

    [Fact]
    public void AGroupSinksOnlyWhenItStandsWhollyOverOpenSea()
    {
        Game game = Scenes.Play("sea", "########\n#PBB...#\n########", "p.......\n....~~~.\n........");

        // After the first push one box still stands on land, so neither sinks; after the second
        // both are over sea and sink together.
        Assert.Equal("########\n#.PBB~~#\n########", game.Run("right").Grid());
        Assert.Equal("########\n#..P__~#\n########", game.Run("right").Grid());
    }

    [Fact]
    public void PushingAWallFromAPlatformDrivesItTheOtherWayWithThePlayerUntilTheShore()
    {
        Game game = Scenes.Play("sea", "########\n#..P...#\n#..B...#\n#.#....#\n########",
            "p.......\n........\n...=....\n...~~~=.\n........");

        // Counting the left wall as column 0, pushing left against the wall carries the player
        // right to column 5, and the cell it leaves then shows _.
        game.Run("down", "down", "left");
        Assert.Equal("#.#~~P=#", game.Grid().Split('\n')[3]);
        Assert.Equal("#.#~~_=#", game.Run("up").Grid().Split('\n')[3]);
    }

    [Fact]
    public void PushingABoxOnLandFromAPlatformDrivesThePlatformTheOtherWay()
    {
        Game game = Scenes.Play("sea", "########\n#....P.#\n#....B.#\n#...B..#\n#......#\n########",
            "p.......\n........\n.....=..\n.=~~~=..\n.=====..\n........");

        game.Run("down", "left", "down", "right");
        Assert.Equal("#=P~~B.#", game.Grid().Split('\n')[3]);
    }

    [Fact]
    public void PushingABoxThatStandsOnAPlatformFromLandSendsThePlatformDriftingWhileThePlayerStays()
    {
        Game game = Scenes.Play("sea", "#########\n#PB.B...#\n#########", "p........\n...=~~~=.\n.........");

        game.Run("right", "right", "right");
        Assert.Equal("#########\n#..P~~B=#\n#########", game.Grid());
    }
}
