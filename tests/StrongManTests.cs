/*
 * Checks strongman levels, where a pushed box slides on while the player stays, and a box floating
 * on the sea can be walked on and driven as a raft.
 */
using Xunit;

public class StrongManTests
{
    [Fact]
    public void ThePlayerWalksOntoTheSeaOnlyWhereABoxFloats()
    {
        Game game = Scenes.Play("strongman", "#######\n#PB...#\n#######", "p......\n...~~..\n.......");

        // The box slides onto the first sea cell and stops; the player reaches it on the third
        // step, later steps onto open sea are refused, and stepping back shows it as _.
        game.Run("right", "right", "right", "right", "right");
        Assert.Equal("#######\n#..P~.#\n#######", game.Grid());
        Assert.Equal("#######\n#.P_~.#\n#######", game.Run("left").Grid());
    }

    [Theory]
    [InlineData("........", "#PB....#", "#P....B#")]
    [InlineData("....s...", "#PB....#", "#P..B..#")]
    [InlineData("........", "#PBB...#", "#PB...B#")]
    [InlineData("...~~~=.", "#PBB...#", "#P.~~_B#")]
    public void APushedBoxSlidesUntilStoppedWhileThePlayerStays(string floor, string row, string after)
    {
        // An s floor cell stops the box on it; with two boxes only the front one slides, but with
        // sea ahead both leave, ending as _ at column 5 and as B on the = at column 6.
        Game game = Scenes.Play("strongman", $"########\n{row}\n########", $"p.......\n{floor}\n........");

        Assert.Equal($"########\n{after}\n########", game.Run("right").Grid());
    }

    [Theory]
    [InlineData("#Pa...#\n#.a.###", "#P.a..#\n#..a###")]
    [InlineData("#Pa...#\n#.a...#", "#P...a#\n#....a#")]
    public void ALockedGroupSlidesAsOneAndIsHeldAsOne(string rows, string after)
    {
        Game game = Scenes.Play("strongman", $"#######\n{rows}\n#######");

        Assert.Equal($"#######\n{after}\n#######", game.Run("right").Grid());
    }

    [Fact]
    public void PushingAWallFromAFloatingBoxDrivesTheRaftTheOtherWayWithThePlayer()
    {
        Game game = Scenes.Play("strongman", "########\n#..P...#\n#..B...#\n#.#....#\n########",
            "p.......\n........\n........\n...~~~=.\n........");

        game.Run("down", "down", "down", "left");
        Assert.Equal("#.#~~P=#", game.Grid().Split('\n')[3]);

        // The locked pair starts afloat; after the player steps onto it, pushing left against the
        // wall carries both boxes and the player right to column 4.
        game = Scenes.Play("strongman", "#######\n#P....#\n#a....#\n#a....#\n#######",
            "p......\n.......\n.~~~~=.\n.~~~~=.\n.......");
        Assert.Equal("#######\n#.....#\n#~~~P=#\n#~~~_=#\n#######", game.Run("down", "left").Grid());
    }
}
