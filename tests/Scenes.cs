using System.Linq;
using Xunit;

// The engine's state and GameManager's are static, as in Unity, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Opens levels through example/'s loader and menus, as a player would, and reads the screen.</summary>
public static class Scenes
{
    public static Game Play(string level)
    {
        Game game = new Game(new[] { ("level", level) });
        return game.Run("click Start", "click level");
    }

    public static Game Play(string kind, string objects, string floor = null, string header = "")
    {
        return Play(Level(kind, objects, floor, header));
    }

    /// <summary>
    /// A level's text from its object rows; the floor, unless given, is bare but for a player target
    /// under the top left wall, which keeps the level from counting as passed.
    /// </summary>
    public static string Level(string kind, string objects, string floor = null, string header = "")
    {
        floor ??= "p" + string.Concat(objects.Skip(1).Select(c => c == '\n' ? '\n' : '.'));
        return $"kind {kind}\n{header}\n{floor}\n\n{objects}";
    }

    public static Game Run(this Game game, params string[] commands)
    {
        foreach (string command in commands) Assert.True(game.Command(command), command);
        return game;
    }

    /// <summary>The level's grid, without the scene name above it and the status line below.</summary>
    public static string Grid(this Game game)
    {
        string[] lines = game.Screen().Split('\n');
        return string.Join("\n", lines.Skip(1).Take(lines.Length - 2));
    }

    public static string Status(this Game game) => game.Screen().Split('\n').Last();
}
