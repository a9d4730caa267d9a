using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's host part: makes the scenes in build order (MainMenu, LevelSelector, then the levels),
/// runs the frames, passes keys and clicks and tells what the screen shows.
/// </summary>
public class Game
{
    private readonly (string name, string text)[] levels;
    private readonly Dictionary<GameObject, Action> clicks = new Dictionary<GameObject, Action>();
    private readonly List<RectTransform> shownPositions = new List<RectTransform>();
    private Image fadePage;
    private Level level;

    public Game(IEnumerable<(string name, string text)> levels)
    {
        this.levels = levels.ToArray();
        SceneManager.SetScenes(new[] { "MainMenu", "LevelSelector" }.Concat(this.levels.Select(l => l.name)).ToArray(), MakeScene);
        SceneManager.LoadScene(0);
        Settle(5);
    }

    private void MakeScene(int index)
    {
        clicks.Clear();
        shownPositions.Clear();
        fadePage = null;
        level = null;
        if (index == 0)
        {
            SY_MainMenu_Script menu = new GameObject("MainMenu").AddComponent<SY_MainMenu_Script>();
            menu.nextScene = "LevelSelector";
            menu.fadePage = FadePage(menu.gameObject);
            menu.fadePageObj = menu.fadePage.gameObject;
            SY_RandomFloatEffect title = new GameObject("Title").AddComponent<SY_RandomFloatEffect>();
            title.rectTrans = Shown(title.gameObject, new Vector2(0, 100));
            title.randomRange = 10;
            SY_RandomShake_Script start = new GameObject("Start").AddComponent<SY_RandomShake_Script>();
            start.uiElement = Shown(start.gameObject, new Vector2(0, -100));
            start.randomRange = 5;
            Clickable(start.gameObject, menu.EnterNextScene);
        }
        else if (index == 1)
        {
            foreach (var (name, _) in levels)
            {
                SY_LevelSelector_ButtonScript button = new GameObject(name).AddComponent<SY_LevelSelector_ButtonScript>();
                button.sceneName = name;
                Clickable(button.gameObject, button.LoadNextScene);
            }
        }
        else
        {
            level = new Level(levels[index - 2].text, this);
        }
    }

    private RectTransform Shown(GameObject element, Vector2 at)
    {
        RectTransform rect = element.AddComponent<RectTransform>();
        rect.anchoredPosition = at;
        shownPositions.Add(rect);
        return rect;
    }

    /// <summary>An inactive page with an Image, which the fades show and darken.</summary>
    public Image FadePage(GameObject parent)
    {
        return fadePage = Level.Child(parent, "FadePage", false, Vector3.zero).AddComponent<Image>();
    }

    public void Clickable(GameObject element, Action onClick) => clicks[element] = onClick;

    /// <summary>
    /// Runs one command (README), then frames until no coroutine waits or 5 s have passed.
    /// Returns false, and runs nothing, for a line it does not know.
    /// </summary>
    public bool Command(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "up": HoldOneFrame(held => Input.SetAxis("Vertical", held ? 1 : 0)); break;
            case "down": HoldOneFrame(held => Input.SetAxis("Vertical", held ? -1 : 0)); break;
            case "left": HoldOneFrame(held => Input.SetAxis("Horizontal", held ? -1 : 0)); break;
            case "right": HoldOneFrame(held => Input.SetAxis("Horizontal", held ? 1 : 0)); break;
            case "undo": HoldOneFrame(held => Input.SetButton("Undo", held)); break;
            case "restart": HoldOneFrame(held => Input.SetButton("Restart", held)); break;
            case "skip": HoldOneFrame(held => Input.SetKey(KeyCode.Alpha1, held)); break;
            case "esc": HoldOneFrame(held => Input.SetKey(KeyCode.Escape, held)); break;
            case "space": HoldOneFrame(held => Input.SetKey(KeyCode.Space, held)); break;
            case "click" when words.Length == 2 && clicks.Keys.Any(c => c.activeInHierarchy && c.name == words[1]):
                clicks.First(c => c.Key.activeInHierarchy && c.Key.name == words[1]).Value();
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds):
                Settle(seconds, true);
                break;
            default: return false;
        }
        Settle(5);
        return true;
    }

    /// <summary>Holds an axis, button or key for one frame.</summary>
    public static void HoldOneFrame(Action<bool> hold)
    {
        hold(true);
        Engine.Step();
        hold(false);
    }

    /// <summary>Runs frames for the time given, or, unless it must run them all, until nothing waits.</summary>
    private static void Settle(float seconds, bool all = false)
    {
        for (float time = 0; time < seconds - 1e-4 && (all || !Engine.Idle || time == 0); time += Engine.FrameTime)
        {
            Engine.Step();
        }
    }

    /// <summary>The active scene's name, then the level's grid or the menu's clickable names and moving parts.</summary>
    public string Screen()
    {
        string fade = fadePage != null && fadePage.gameObject.activeInHierarchy ? $"fade: {fadePage.color.a:0.00}" : null;
        if (level != null) return SceneManager.GetActiveScene().name + "\n" + level.Screen(fade);
        List<string> lines = new List<string> { SceneManager.GetActiveScene().name };
        lines.Add("clickable: " + string.Join(" ", clicks.Keys.Where(c => c.activeInHierarchy).Select(c => c.name)));
        lines.AddRange(shownPositions.Select(r => $"{r.name}: {r.anchoredPosition}"));
        if (fade != null) lines.Add(fade);
        return string.Join("\n", lines);
    }
}
