/*
 * In every level kind, a step right into an empty cell succeeds and a step up into the wall
 * changes nothing.
 */
using Xunit;

public class StartTests
{
    [Theory]
    [InlineData("bubble")]
    [InlineData("linked")]
    [InlineData("sea")]
    [InlineData("strongman")]
    public void ThePlayerWalksOneCellAndAWallStopsIt(string kind)
    {
        Game game = Scenes.Play(kind, "#####\n#P..#\n#####");

        game.Run("right");
        Assert.Equal("#####\n#.P.#\n#####", game.Grid());
        game.Run("up");
        Assert.Equal("#####\n#.P.#\n#####", game.Grid());
    }
}
