/*
 * Checks goal detection and level loading, the fades, the pause menu, the main menu's animations
 * and the per-area cameras, often holding an input for one frame with Game.HoldOneFrame and then
 * stepping frames directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    [Fact]
    public void TheGoalIsMetWhileTheRightObjectsStandOnTheTargetsAndThenTheNextLevelLoads()
    {
        // In level one the p target lies where the box starts and b one cell to its right, so a
        // single step right meets the goal.
        Game game = new Game(new[] { ("one", Scenes.Level("bubble", "#####\n#PB.#\n#####", ".....\n..pb.\n.....")),
            ("two", Scenes.Level("bubble", "#####\n#P..#\n#####")) });
        game.Run("click Start", "click one");
        // Each target shows its square when it waits for a box and its circle otherwise.
        Assert.All(UnityEngine.Object.FindObjectsOfType<SY_DetectObject_Script>(), target =>
        {
            bool box = target.detectType == SY_DetectObject_Script.DetectType.box;
            Assert.Equal((box, !box), (target.squareObj.activeSelf, target.circleObj.activeSelf));
        });
        Assert.Equal("win: no  pause: no", game.Status());

        Game.HoldOneFrame(held => Input.SetAxis("Horizontal", held ? 1 : 0));
        // Screen line index 4 is the status, after the name and three grid rows; stepping back
        // takes the player off p, so win returns to no.
        Frames(20);
        Assert.StartsWith("win: yes", game.Screen().Split('\n')[4]);
        Game.HoldOneFrame(held => Input.SetAxis("Horizontal", held ? -1 : 0));
        Frames(20);
        Assert.StartsWith("win: no", game.Screen().Split('\n')[4]);

        // The passed level still leads on: a wait of zero loads level two.
        Assert.StartsWith("two\n", game.Run("wait 0").Screen());
    }

    [Fact]
    public void OnceTheLevelIsPassedTheFadeDarkensOverTwoAndAHalfSeconds()
    {
        Game game = Scenes.Play("bubble", "#####\n#P..#\n#####");

        Game.HoldOneFrame(held => Input.SetKey(KeyCode.Alpha1, held));
        Frames(59);

        Assert.EndsWith("fade: 0.40", game.Screen());
    }

    [Fact]
    public void ThePauseMenuTogglesAndItsButtonsLeaveTheLevel()
    {
        Game game = Scenes.Play("bubble", "#####\n#P..#\n#####");

        // Esc opens the pause menu and space closes it; the last two lines leave the level through
        // the menu's LevelSelector and MainMenu buttons.
        Assert.Equal("win: no  pause: yes", game.Run("esc").Status());
        Assert.Equal("win: no  pause: no", game.Run("space").Status());
        Assert.StartsWith("LevelSelector\n", game.Run("space", "click LevelSelector").Screen());
        Assert.StartsWith("MainMenu\n", game.Run("click level", "esc", "click MainMenu").Screen());
    }

    [Fact]
    public void TheMainMenuFadesToBlackThenOpensTheLevelSelectorWhoseButtonOpensTheLevel()
    {
        Game game = new Game(new[] { ("level", Scenes.Level("bubble", "#####\n#P..#\n#####")) });

        UnityEngine.Object.FindObjectsOfType<SY_MainMenu_Script>()[0].EnterNextScene();
        // Fifty-nine frames into the main menu's fade it reads 0.40 while MainMenu is still shown;
        // 92 more frames reach the LevelSelector, which lists the one level.
        Frames(59);
        Assert.Matches("^MainMenu\n(.|\n)*fade: 0.40$", game.Screen());
        Frames(92);
        Assert.Equal("LevelSelector\nclickable: level", game.Screen());
        Assert.StartsWith("level\n#####\n#P..#", game.Run("click level").Screen());
    }

    [Fact]
    public void TheTitleDriftsNearItsPlaceAndTheStartButtonShakesAlongTheDiagonal()
    {
        new Game(new[] { ("level", Scenes.Level("bubble", "#####\n#P..#\n#####")) });
        RectTransform title = UnityEngine.Object.FindObjectsOfType<SY_RandomFloatEffect>()[0].rectTrans;
        RectTransform start = UnityEngine.Object.FindObjectsOfType<SY_RandomShake_Script>()[0].uiElement;

        // After 600 frames the title has moved but stays within 10√2 of (0, 100), and the start
        // button sits on the line x = y + 100 with x from 0 to 5.
        Frames(600);

        Assert.NotEqual(new Vector2(0, 100).ToString(), title.anchoredPosition.ToString());
        Assert.InRange(Vector2.Distance(title.anchoredPosition, new Vector2(0, 100)), 0, 10 * MathF.Sqrt(2));
        Assert.Equal(start.anchoredPosition.x, start.anchoredPosition.y + 100, 4);
        Assert.InRange(start.anchoredPosition.x, 0, 5);
    }

    [Fact]
    public void TheCameraOfTheAreaThePlayerStandsInIsLive()
    {
        // The two header lines make two camera areas; two steps right take the player into the
        // second, whose camera then has priority 100 and the other 1.
        Game game = Scenes.Play("bubble", "######\n#P...#\n######", header: "camera 1 1 2 1\ncamera 3 1 2 1\n");

        Assert.EndsWith("camera: Camera1", game.Status());
        Assert.EndsWith("camera: Camera2", game.Run("right", "right").Status());
        Assert.Equal(new[] { 1, 100 }, UnityEngine.Object.FindObjectsOfType<Cinemachine.CinemachineVirtualCamera>().Select(c => c.Priority));
    }
}
