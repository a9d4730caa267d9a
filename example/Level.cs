/*
 * Turns a level's text into a scene of game objects and later draws that scene back as a text
 * grid. The constructor splits the text into header, floor and object grids, lays the floor and
 * targets, then walls, spikes, bubbles, hidden boxes and boxes, locks same-letter boxes and places
 * the player last. After that it adds camera areas, the goal, the fade and the pause menu. The
 * kind header decides which player and box components are added and how Lock joins boxes. Screen
 * reads only what the constructor recorded in pieces, so any drawable object must be added there
 * when made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleSpace;
using Cinemachine;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes a level's scene from its text: header lines, a blank line, the floor grid, a blank line and
/// the object grid (README). Row 0 is the top; the cell at column c, row r stands at (c, -r).
/// </summary>
public class Level
{
    /// <summary>
    /// The header's kind, "bubble" when absent; any value the switches do not name gets the bubble
    /// player and boxes.
    /// </summary>
    private readonly string kind;
    /// <summary>
    /// Floor rows with trailing spaces removed, so rows may differ in length; Screen copies them as
    /// the background of its grid.
    /// </summary>
    private readonly string[] floor;
    /// <summary>
    /// Every object Screen may draw, with the glyph it was made from; Screen shows the glyph unless
    /// a tag or an active Light child says otherwise.
    /// </summary>
    private readonly List<(GameObject piece, char glyph)> pieces = new List<(GameObject, char)>();
    /// <summary>
    /// Maps each box object to its kind-specific component, so that Lock can set IsLocked and
    /// BoxLockedWith on it by reflection.
    /// </summary>
    private readonly Dictionary<GameObject, Component> boxes = new Dictionary<GameObject, Component>();
    private readonly List<CinemachineVirtualCamera> cameras = new List<CinemachineVirtualCamera>();
    /// <summary>
    /// Filled while the grid is read, before Player runs, so a linked player's GridMove gets the
    /// complete list.
    /// </summary>
    private readonly List<Box> hiddenBoxes = new List<Box>();
    private GameObject winDisplay, pauseMenu;

    public Level(string text, Game game)
    {
        // Removes carriage returns, trims blank lines at both ends and spaces at line ends, then
        // splits on blank lines: "kind sea\n\n~~\n\n#P" gives [["kind sea"], ["~~"], ["#P"]]. A
        // line of only spaces therefore also separates parts.
        string[][] parts = string.Join("\n", text.Replace("\r", "").Trim('\n').Split('\n').Select(l => l.TrimEnd()))
            .Split("\n\n").Select(p => p.Split('\n')).ToArray();
        string[][] header = parts[0].Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        // Gives the second word of the first header line whose first word is the key, or the
        // fallback when no line starts with it.
        string Header(string key, string otherwise) => header.FirstOrDefault(h => h[0] == key)?[1] ?? otherwise;
        kind = Header("kind", "bubble");
        floor = parts[1];
        string[] grid = parts[2];

        new GameObject("GameManager").AddComponent<GameManager>();
        Button button = null;
        // One Button holds every '+' and '-' cell. A later cell of the same sign replaces the
        // earlier one, so only the last of each is kept.
        if (floor.Any(row => row.Contains('+')))
        {
            GameObject buttonObject = new GameObject("Button") { tag = "Button" };
            button = buttonObject.AddComponent<Button>();
            button.NumToEnergize = int.Parse(Header("energize", "0"));
            button.HiddenBoxes = new List<GameObject>();
        }
        List<SY_DetectObject_Script> targets = new List<SY_DetectObject_Script>();
        for (int r = 0; r < floor.Length; r++)
        {
            for (int c = 0; c < floor[r].Length; c++)
            {
                // Row r is placed at y = -r, so column 3 of row 2 stands at (3, -2) and row 0 is
                // the top.
                Vector3 at = new Vector3(c, -r);
                switch (floor[r][c])
                {
                    // Sea and underground get matching tags; sand, empty and restart cells stay
                    // untagged, and unlisted characters make nothing.
                    case '~': Piece("Sea", at, "Sea", "Sea"); break;
                    case '=': Piece("Underground", at, "Underground", "Underground"); break;
                    case 's': Piece("Sand", at, "Sand"); break;
                    case 'x': Piece("Empty", at, "Empty"); break;
                    case 'r': Piece("RestartPoint", at, "RestartPoint"); break;
                    case '+': button.PositiveButton = Child(button.gameObject, "PositiveButton", true, at); break;
                    case '-': button.NegetiveButton = Child(button.gameObject, "NegetiveButton", true, at); break;
                    // A target detects the player for 'p', a box for 'b' and a bubble for 'o'; its
                    // square and circle children start inactive.
                    case 'p': case 'b': case 'o':
                        SY_DetectObject_Script target = new GameObject("Target").AddComponent<SY_DetectObject_Script>();
                        target.transform.position = at;
                        target.detectType = floor[r][c] == 'p' ? SY_DetectObject_Script.DetectType.player
                            : floor[r][c] == 'b' ? SY_DetectObject_Script.DetectType.box : SY_DetectObject_Script.DetectType.bubble;
                        target.squareObj = Child(target.gameObject, "squareObj", false, at);
                        target.circleObj = Child(target.gameObject, "circleObj", false, at);
                        targets.Add(target);
                        break;
                }
            }
        }

        // Boxes grouped by lowercase letter, in row-major reading order, which Lock relies on to
        // tell the first box from the second.
        Dictionary<char, List<GameObject>> locked = new Dictionary<char, List<GameObject>>();
        // Stays at the origin when no 'P' appears; with several, the last one read wins, and
        // exactly one player is made either way.
        Vector3 playerAt = Vector3.zero;
        for (int r = 0; r < grid.Length; r++)
        {
            for (int c = 0; c < grid[r].Length; c++)
            {
                char glyph = grid[r][c];
                Vector3 at = new Vector3(c, -r);
                // The name is glyph, column and row, e.g. 'B' at column 4, row 1 gives "B4_1".
                string name = $"{glyph}{c}_{r}";
                if (glyph == '#') pieces.Add((Piece(name, at, "Wall", "Wall"), glyph));
                else if (glyph == '^') pieces.Add((Piece(name, at, "Spike", "Spike"), glyph));
                else if (glyph == 'P') playerAt = at;
                else if (glyph == 'o') Bubble(name, at);
                else if (glyph == 'H')
                {
                    // A hidden box is a wall with a Box component. Screen shows it as 'H' until
                    // its tag becomes "Box", then as 'B'.
                    GameObject hidden = Piece(name, at, "Wall", "Wall");
                    hidden.AddComponent<SavedElement>().type = SavedElement.Type.Box;
                    Child(hidden, "HiddenLight", true, at);
                    Child(hidden, "SquareLight", false, at);
                    pieces.Add((hidden, glyph));
                    button?.HiddenBoxes.Add(hidden);
                    hiddenBoxes.Add(hidden.AddComponent<Box>());
                }
                else if (glyph == 'B' || char.IsLower(glyph))
                {
                    // Any lowercase letter but 'o', which the bubble branch takes first, makes an
                    // ordinary box and also joins its letter's group.
                    GameObject box = Box(name, at, glyph);
                    if (char.IsLower(glyph))
                    {
                        if (!locked.ContainsKey(glyph)) locked[glyph] = new List<GameObject>();
                        locked[glyph].Add(box);
                    }
                }
            }
        }
        // Locking waits until every box exists, so each group is complete.
        foreach (List<GameObject> group in locked.Values) Lock(group);
        // Made after the boxes, so that the restart state its Start may save sees them after their own
        // Start has sunk those that stand in the sea.
        Player(playerAt);

        // Each "camera x y w h" line covers w by h cells from column x, row y: "camera 0 0 5 3"
        // centres the area at (2, -1) with a 5 by 3 collider.
        string[][] areas = header.Where(h => h[0] == "camera").ToArray();
        for (int i = 0; i < areas.Length; i++)
        {
            int[] n = areas[i].Skip(1).Select(int.Parse).ToArray();
            GameObject area = new GameObject("Camera" + (i + 1));
            area.transform.position = new Vector3(n[0] + (n[2] - 1) / 2f, -(n[1] + (n[3] - 1) / 2f));
            area.AddComponent<BoxCollider2D>().size = new Vector2(n[2], n[3]);
            CinemachineVirtualCamera camera = area.AddComponent<CinemachineVirtualCamera>();
            // All areas get priority 1; Screen names the highest-priority camera, the first one
            // made on a tie.
            camera.Priority = 1;
            cameras.Add(camera);
            area.AddComponent<CameraController>();
        }

        SY_GameGoal_Script goal = new GameObject("Goal").AddComponent<SY_GameGoal_Script>();
        goal.detectObject_List = targets;
        // The win display starts inactive, and Screen reports it through this field.
        goal.winDisplay = winDisplay = Child(goal.gameObject, "WinDisplay", false, Vector3.zero);
        SY_BlackFade_Script fade = new GameObject("Fade").AddComponent<SY_BlackFade_Script>();
        fade.GameGoalScript = goal;
        // Made through Game, so that Game can report the fade's alpha while the page is active.
        fade.fadePage = game.FadePage(fade.gameObject);
        fade.fadePageObj = fade.fadePage.gameObject;
        SY_InLevelMenuScript menu = new GameObject("Menu").AddComponent<SY_InLevelMenuScript>();
        menu.pauseMenuObj = pauseMenu = Child(menu.gameObject, "PauseMenu", true, Vector3.zero);
        menu.levelSelectorScene = "LevelSelector";
        menu.mainMenuScene = "MainMenu";
        // Registered with Game, so these can be clicked only while the pause menu is active in the
        // hierarchy.
        game.Clickable(Child(pauseMenu, "LevelSelector", true, Vector3.zero), menu.LoadLevelSelector);
        game.Clickable(Child(pauseMenu, "MainMenu", true, Vector3.zero), menu.LoadMainMenu);
    }

    /// <summary>A piece that probes hit: a collider, a layer and, where the scripts test one, a tag.</summary>
    private static GameObject Piece(string name, Vector3 at, string layer, string tag = "Untagged")
    {
        // The layer is looked up by name and the tag defaults to "Untagged"; every piece gets a
        // BoxCollider2D.
        GameObject piece = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        piece.transform.position = at;
        piece.AddComponent<BoxCollider2D>();
        return piece;
    }

    /// <summary>
    /// The position is set before parenting; inactive children are the ones the scripts switch on
    /// later.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, bool active, Vector3 at)
    {
        GameObject child = new GameObject(name);
        child.transform.position = at;
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }

    /// <summary>Each MMF_Player field of the behaviour gets an MMF_Player of its own.</summary>
    private static T WithFeedbacks<T>(T behaviour) where T : MonoBehaviour
    {
        // Only public instance fields whose type is exactly MMF_Player are filled, each with a new
        // component on the same object.
        foreach (var field in typeof(T).GetFields().Where(f => f.FieldType == typeof(MMF_Player)))
        {
            field.SetValue(behaviour, behaviour.gameObject.AddComponent<MMF_Player>());
        }
        return behaviour;
    }

    private void Player(Vector3 at)
    {
        // Player, sea-kind and strong-man players all move one cell in 0.2 s; the strong man's
        // boxes take 0.1 s.
        GameObject player = Piece("Player", at, "Player", "Player");
        player.AddComponent<SavedElement>().type = SavedElement.Type.Player;
        pieces.Add((player, 'P'));
        switch (kind)
        {
            case "linked":
                GridMove gridMove = WithFeedbacks(player.AddComponent<GridMove>());
                gridMove.TimeToMove = 0.2f;
                gridMove.HiddenBoxes = hiddenBoxes;
                break;
            case "sea": WithFeedbacks(player.AddComponent<CreaterPlayer>()).TimeToMove = 0.2f; break;
            case "strongman":
                StrongManGridMove strongMan = WithFeedbacks(player.AddComponent<StrongManGridMove>());
                strongMan.TimeToMove = 0.2f;
                strongMan.BoxTimeToMove = 0.1f;
                break;
            default: WithFeedbacks(player.AddComponent<BubblePlayer>()).TimeToMove = 0.2f; break;
        }
    }

    private GameObject Box(string name, Vector3 at, char glyph)
    {
        GameObject box = Piece(name, at, "Box", "Box");
        box.AddComponent<SavedElement>().type = SavedElement.Type.Box;
        pieces.Add((box, glyph));
        // Only bubble boxes get feedback players, and only sea and strong-man boxes a
        // SpriteRenderer.
        if (kind == "sea" || kind == "strongman") box.AddComponent<SpriteRenderer>();
        boxes[box] = kind switch
        {
            "linked" => box.AddComponent<Box>(),
            "sea" => box.AddComponent<CreaterBox>(),
            "strongman" => box.AddComponent<StrongManBox>(),
            _ => WithFeedbacks(box.AddComponent<BubbleBox>()),
        };
        // Linked boxes get an inactive Light child, and Screen draws '*' while it is active.
        if (kind == "linked") Child(box, "Light", false, at);
        return box;
    }

    private void Bubble(string name, Vector3 at)
    {
        GameObject bubbleObject = Piece(name, at, "Bubble", "Bubble");
        bubbleObject.AddComponent<SavedElement>().type = SavedElement.Type.Box;
        pieces.Add((bubbleObject, 'o'));
        // The bubble gets its sprite child, Animator, AudioSource and one clip, with explosions
        // moving in 0.2 s.
        BubbleBubble bubble = WithFeedbacks(bubbleObject.AddComponent<BubbleBubble>());
        bubble.ExplosionTimeToMove = 0.2f;
        bubble.sprite = Child(bubbleObject, "sprite", true, at);
        bubble.anim = bubbleObject.AddComponent<Animator>();
        bubbleObject.AddComponent<AudioSource>();
        bubble.Sounds = new[] { new AudioClip() };
    }

    /// <summary>
    /// Bubble levels lock the first box of a letter to the second, one way; linked and sea levels lock
    /// the two to each other; strong-man levels put every box of the letter under one LockedBoxes parent.
    /// </summary>
    private void Lock(List<GameObject> group)
    {
        if (kind == "strongman")
        {
            // The parent is named after the first box, e.g. "Lockeda2_1", and each box of the
            // letter is moved under it and marked locked.
            GameObject leader = new GameObject("Locked" + group[0].name);
            leader.AddComponent<LockedBoxes>();
            foreach (GameObject box in group)
            {
                box.transform.SetParent(leader.transform);
                box.GetComponent<StrongManBox>().IsLocked = true;
            }
            return;
        }
        // Only groups of exactly two are locked. Bubble levels stop after i = 0, so only the first
        // box points at the second; other kinds also point the second at the first.
        for (int i = 0; i < 2 && group.Count == 2 && (i == 0 || kind != "bubble"); i++)
        {
            Component box = boxes[group[i]], partner = boxes[group[1 - i]];
            box.GetType().GetField("IsLocked").SetValue(box, true);
            box.GetType().GetField("BoxLockedWith").SetValue(box, partner);
        }
    }

    /// <summary>
    /// The grid, each cell showing its topmost active piece (the player over boxes over sunk boxes),
    /// else its floor; then whether the win display and pause menu show, the fade and the live camera.
    /// </summary>
    public string Screen(string fade)
    {
        // Depth per cell is 0 for floor, 1 for a sunk box, 2 for other pieces and 3 for the
        // player. On equal depth, the piece listed later in pieces wins.
        char[][] cells = floor.Select(row => row.ToCharArray()).ToArray();
        int[][] depth = cells.Select(row => new int[row.Length]).ToArray();
        foreach (var (piece, glyph) in pieces.Where(p => p.piece.activeInHierarchy))
        {
            // Positions are rounded to cells, so (2.4, -0.6) falls in column 2, row 1; pieces off
            // the grid or past a short row are skipped.
            int c = (int)MathF.Round(piece.transform.position.x), r = (int)MathF.Round(-piece.transform.position.y);
            if (r < 0 || r >= cells.Length || c < 0 || c >= cells[r].Length) continue;
            char shown = piece.tag == "BoxInSea" ? '_'
                : glyph == 'H' ? (piece.tag == "Box" ? 'B' : 'H')
                : piece.transform.Find("Light")?.gameObject.activeSelf == true ? '*' : glyph;
            int level = shown == 'P' ? 3 : shown == '_' ? 1 : 2;
            if (level < depth[r][c]) continue;
            depth[r][c] = level;
            cells[r][c] = shown;
        }
        // Ends with a line such as "win: no  pause: yes  fade: 0.50  camera: Camera1".
        string status = $"win: {(winDisplay.activeSelf ? "yes" : "no")}  pause: {(pauseMenu.activeSelf ? "yes" : "no")}";
        if (fade != null) status += "  " + fade;
        if (cameras.Count > 0) status += "  camera: " + cameras.OrderByDescending(c => c.Priority).First().name;
        return string.Join("\n", cells.Select(row => new string(row))) + "\n" + status;
    }
}
