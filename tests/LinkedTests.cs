/*
 * Checks that a push moves the whole touching group of boxes, and that a row of boxes across the
 * plates lights up and, depending on the header's energize count, turns H cells into boxes.
 */
using Xunit;

public class LinkedTests
{
    [Theory]
    [InlineData("linked", "#PBB..#\n#..B..#", "#.PBB.#\n#...B.#")]
    [InlineData("linked", "#..B#.#\n#PBB..#", "#..B#.#\n#.PBB.#")]
    [InlineData("linked", "#..a#.#\n#PBa..#", "#..a#.#\n#PBa..#")]
    [InlineData("sea", "#..B#.#\n#PBB..#", "#..B#.#\n#.PBB.#")]
    [InlineData("sea", "#..a#.#\n#PBa..#", "#..a#.#\n#PBa..#")]
    public void APushMovesTheTouchingGroupButWhatAWallHolds(string kind, string rows, string after)
    {
        // A plain box held by a wall stays behind while the rest of its group moves, but a held a
        // box stops the whole push.
        Game game = Scenes.Play(kind, $"#######\n{rows}\n#######");

        Assert.Equal($"#######\n{after}\n#######", game.Run("right").Grid());
    }

    [Theory]
    [InlineData(3, "#.***.#\n#..P..#\n#.....#\n#B....#")]
    [InlineData(2, "#.***.#\n#..P..#\n#.....#\n#H....#")]
    public void AChainLinkingThePlatesLightsAndWithTheCountRevealsTheHiddenBoxes(int energize, string after)
    {
        Game game = Scenes.Play("linked", "#######\n#.....#\n#.B.B.#\n#..B..#\n#..P..#\n#H....#\n#######",
            "p......\n.......\n..+.-..\n.......\n.......\n.......\n.......", $"energize {energize}\n");

        // The push completes a row of three boxes across both plates, shown as *; the H cell
        // becomes a box only with energize 3, and the second push off the plates undoes both.
        game.Run("up");
        Assert.Equal($"#######\n#.....#\n{after}\n#######", game.Grid());
        game.Run("up");
        Assert.Equal("#######\n#.BBB.#\n#.+P-.#\n#.....#\n#.....#\n#H....#\n#######", game.Grid());
    }

    [Fact]
    public void ABoxJoiningTheChainOfTheCountHidesTheHiddenBoxesAgain()
    {
        Game game = Scenes.Play("linked", "#######\n#.BBB.#\n#.....#\n#..B..#\n#..P..#\n#H....#\n#######",
            "p......\n..+.-..\n.......\n.......\n.......\n.......\n.......", "energize 3\n");

        // Stepping aside and back shows the revealed box; pushing a fourth box into the lit row
        // hides the H cell again.
        Assert.EndsWith("#B....#\n#######", game.Run("left", "right").Grid());
        Assert.Equal("#######\n#.***.#\n#..*..#\n#..P..#\n#.....#\n#H....#\n#######", game.Run("up").Grid());
    }
}
