/*
 * Checks that undo returns to the previous settled state, lights and sunk or fallen boxes
 * included, that held undo repeats, that restart returns to the last restart point, and that a new
 * level keeps no history.
 */
using UnityEngine;
using Xunit;

public class UndoTests
{
    [Fact]
    public void UndoStepsBackOneSettledMoveAtATimeBringingBackBurstBubblesAndFallenBoxes()
    {
        Game game = Scenes.Play("bubble", "#######\n#PB...#\n#..o^.#\n#######", "p......\n...x...\n.......\n.......");
        string start = game.Grid();

        // The box falls into the x and the last step bursts the bubble into the spike; one undo
        // brings the bubble back, and three more reach the start.
        game.Run("right", "down", "right");
        Assert.Equal("#######\n#..x..#\n#..P^.#\n#######", game.Grid());
        Assert.Equal("#######\n#..x..#\n#.Po^.#\n#######", game.Run("undo").Grid());
        Assert.Equal(start, game.Run("undo", "undo", "undo").Grid());
    }

    [Fact]
    public void HoldingUndoRepeatsItEveryFifthOfASecond()
    {
        Game game = Scenes.Play("bubble", "#######\n#P....#\n#######");
        game.Run("right", "right", "right", "right");

        // Four steps took the player to column 5; half a second of held undo takes back three, one
        // on the press and one every fifth of a second after it.
        Input.SetButton("Undo", true);
        game.Run("wait 0.5");
        Input.SetButton("Undo", false);

        Assert.Equal("#######\n#.P...#\n#######", game.Grid());
    }

    [Theory]
    [InlineData("sea")]
    [InlineData("strongman")]
    public void UndoPutsASunkOrFloatingBoxBackAsItWas(string kind)
    {
        Game game = Scenes.Play(kind, "######\n#.P..#\n#.B..#\n#....#\n######", "p.....\n......\n......\n..~...\n......");

        game.Run("down");
        Assert.Contains("_", game.Run("right").Grid());
        game.Run("undo", "undo");
        Assert.Equal("######\n#.P..#\n#.B..#\n#.~..#\n######", game.Grid());
    }

    [Fact]
    public void UndoPressedDuringAStepIsLeftOutAndTheStepIsKept()
    {
        Game game = Scenes.Play("linked", "######\n#P...#\n######");
        game.Run("right");

        // Both inputs are held on the same frame, so the undo falls inside the step and is
        // ignored; the later undo command takes back that step.
        Game.HoldOneFrame(held => Input.SetAxis("Horizontal", held ? 1 : 0));
        Game.HoldOneFrame(held => Input.SetButton("Undo", held));
        Assert.Equal("######\n#..P.#\n######", game.Run("wait 0").Grid());
        Assert.Equal("######\n#.P..#\n######", game.Run("undo").Grid());
    }

    [Fact]
    public void UndoInALinkedLevelPutsTheLightsAndHiddenBoxesBackWithTheBoxes()
    {
        Game game = Scenes.Play("linked", "#######\n#.....#\n#.B.B.#\n#..B..#\n#..P..#\n#H....#\n#######",
            "p......\n.......\n..+.-..\n.......\n.......\n.......\n.......", "energize 3\n");
        string start = game.Grid();

        game.Run("up", "undo");
        Assert.Equal(start, game.Grid());
    }

    [Fact]
    public void RestartPutsBackTheLastRestartPointAndCanBeUndone()
    {
        Game game = Scenes.Play("linked", "######\n#P...#\n######", "p.....\n.r..r.\n......");

        // Restart sends the player to the restart point it last stood on, and undo reverses that;
        // without any restart point, restart leaves the player where it is.
        Assert.Equal("######\n#P..r#\n######", game.Run("right", "right", "restart").Grid());
        Assert.Equal("######\n#r.Pr#\n######", game.Run("undo").Grid());
        Assert.Equal("######\n#r..P#\n######", game.Run("right", "left", "restart").Grid());

        game = Scenes.Play("linked", "######\n#P...#\n######");
        Assert.Equal("######\n#.P..#\n######", game.Run("right", "restart").Grid());
    }

    [Fact]
    public void ALevelLoadedAfterAnotherStartsItsOwnUndoAndRestart()
    {
        Game game = new Game(new[] { ("one", Scenes.Level("bubble", "#####\n#P..#\n#####", "p....\n.r...\n.....")),
            ("two", Scenes.Level("bubble", "#####\n#..P#\n#####")) });
        game.Run("click Start", "click one", "right", "skip");

        // The first 21 characters cover level two's name and grid, and its player stays where it
        // started.
        Assert.Equal("two\n#####\n#..P#\n#####", game.Run("undo", "restart").Screen().Substring(0, 21));
    }
}
