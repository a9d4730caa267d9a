/*
 * Plays small bubble levels through Scenes.Play and checks Grid after Run commands; object rows
 * come first and optional floor rows second, and floor letters such as x show in cells no object
 * covers.
 */
using BubbleSpace;
using UnityEngine;
using Xunit;

public class BubbleTests
{
    [Fact]
    public void AWallASpikeOrAHoleStopsThePlayerWithABump()
    {
        // The floor's x lies left of the player, a wall above and a spike to the right, so all
        // three moves are refused and each direction's feedback plays once.
        Game game = Scenes.Play("bubble", "#####\n#.#.#\n#.P^#\n#...#\n#####", "p....\n.....\n.x...\n.....\n.....");
        BubblePlayer player = Object.FindObjectsOfType<BubblePlayer>()[0];

        game.Run("left", "up", "right");
        Assert.Equal("#####\n#.#.#\n#xP^#\n#...#\n#####", game.Grid());
        Assert.Equal(new[] { 1, 1, 1 }, new[] { player.LeftFeedback.timesPlayed, player.UpFeedback.timesPlayed, player.RightFeedback.timesPlayed });

        game.Run("down");
        Assert.Equal("#####\n#.#.#\n#x.^#\n#.P.#\n#####", game.Grid());
    }

    [Theory]
    [InlineData("#PB.#", "#.PB#")]
    [InlineData("#PBB#", "#PBB#")]
    [InlineData("#PB^#", "#PB^#")]
    [InlineData("#PB##", "#PB##")]
    public void APushMovesOneBoxOneCellUnlessSomethingBlocksIt(string row, string after)
    {
        // A box with empty floor behind it moves one cell; a second box, a spike or a wall behind
        // it keeps both box and player in place.
        Game game = Scenes.Play("bubble", $"#####\n{row}\n#####");

        Assert.Equal($"#####\n{after}\n#####", game.Run("right").Grid());
    }

    [Fact]
    public void ALockedBoxBringsItsPartnerAndStaysWhenThePartnerIsHeld()
    {
        // The two a boxes move as a pair, so the second push is refused because the lower one
        // would enter the wall.
        Game game = Scenes.Play("bubble", "######\n#Pa..#\n#.a.##\n######");

        game.Run("right");
        Assert.Equal("######\n#.Pa.#\n#..a##\n######", game.Grid());
        game.Run("right");
        Assert.Equal("######\n#.Pa.#\n#..a##\n######", game.Grid());
    }

    [Fact]
    public void ALockedBoxWhosePartnerFellIsPushedOnAlone()
    {
        // The lower partner lands on the floor's x and vanishes, so the next push moves the upper
        // box alone and the step left leaves it behind.
        Game game = Scenes.Play("bubble", "######\n#Pa..#\n#.a..#\n######", "p.....\n......\n...x..\n......");

        game.Run("right", "right");
        Assert.Equal("######\n#..Pa#\n#..x.#\n######", game.Grid());
        Assert.Equal("######\n#.P.a#\n#..x.#\n######", game.Run("left").Grid());
    }

    [Theory]
    [InlineData("#Poo..#", "#.Poo.#")]
    [InlineData("#Poo#.#", "#Poo#.#")]
    [InlineData("#Poo^.#", "#.P.^.#")]
    [InlineData("#PooB.#", "#P...B#")]
    public void APushMovesAWholeRowOfBubblesOrNothing(string row, string after)
    {
        Game game = Scenes.Play("bubble", $"#######\n{row}\n#######");

        Assert.Equal($"#######\n{after}\n#######", game.Run("right").Grid());
    }

    [Fact]
    public void ABoxPushedIntoABubblePopsItSettingOffItsNeighboursThatFlingABoxDiagonally()
    {
        // The pushed box stays put, yet all three bubbles vanish and the lower box ends one row
        // down and one column right.
        Game game = Scenes.Play("bubble", "#######\n#PBoo.#\n#..oB.#\n#.....#\n#######");

        Assert.Equal("#######\n#PB...#\n#.....#\n#....B#\n#######", game.Run("right").Grid());
    }

    [Fact]
    public void TheStateIsSavedOnceTheBurstsAreOver()
    {
        // Undo takes back only the step down, returning to the state after the bursts rather than
        // to the bubbles before them.
        Game game = Scenes.Play("bubble", "#######\n#Poo^.#\n#.....#\n#######");

        game.Run("right", "down", "undo");
        Assert.Equal("#######\n#.P.^.#\n#.....#\n#######", game.Grid());
    }

    [Fact]
    public void ABoxPushedOrFlungOntoAHoleFalls()
    {
        Game game = Scenes.Play("bubble", "######\n#PB..#\n######", "p.....\n...x..\n......");
        Assert.Equal("######\n#.Px.#\n######", game.Run("right").Grid());

        game = Scenes.Play("bubble", "######\n#Po^.#\n#..B.#\n#....#\n######", "p.....\n......\n......\n...x..\n......");
        Assert.Equal("######\n#.P^.#\n#....#\n#..x.#\n######", game.Run("right").Grid());
    }
}
