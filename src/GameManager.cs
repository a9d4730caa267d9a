/*
 * Holds the level's shared state in static fields: tagged objects gathered in Awake, an undo stack
 * of GameState snapshots and one restart snapshot. The player pushes a snapshot after each
 * completed step, and Update answers the Undo and Restart buttons by loading a snapshot. After one
 * physics step, it then resets boxes and lights and lets every button re-detect boxes. GameState
 * records the player's position and, for each saved box in the order of ElementsToSaveOnScene, its
 * position plus a flag in a queue for its kind, and LoadGameState replays those queues in that
 * same order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static List<GameObject> BoxesList;
    public static List<GameObject> BubblesList;

    public static List<GameObject> ButtonList;
    public static List<GameObject> HiddenBoxesList;

    /// <summary>
    /// The top entry is treated as the current state, so UndoMove discards it and loads the one
    /// below.
    /// </summary>
    [SerializeField] public static Stack<GameState> savedStates = new Stack<GameState>();
    public static GameState restartState;

    /// <summary>
    /// Filled once in Awake, so every save and load walks the same elements in the same order;
    /// objects a later load deactivates stay in the array and can be reactivated.
    /// </summary>
    public static SavedElement[] ElementsToSaveOnScene;

    /// <summary>
    /// Blocks further undo until a delay coroutine clears it.
    /// </summary>
    private bool isUndo = false;
    // Set by the player from the start of a step until its state is saved; undo and restart wait
    // for it.
    public static bool isPlayerMoving = false;


    void Awake()
    {
        ElementsToSaveOnScene = FindObjectsOfType<SavedElement>();
        BoxesList = new List<GameObject>(GameObject.FindGameObjectsWithTag("Box"));
        BubblesList = new List<GameObject>(GameObject.FindGameObjectsWithTag("Bubble"));
        ButtonList = new List<GameObject>(GameObject.FindGameObjectsWithTag("Button"));
        // Each level starts its own undo stack, and has no restart state until its player stands on a
        // restart point.
        savedStates = new Stack<GameState>();
        restartState = null;
        isPlayerMoving = false;
        // This opening snapshot is the bottom of the stack, the state undo stops at.
        SaveGameState();
    }


    
    void Update()
    {
       // GetButton fires on every frame the key is held, so isUndo limits a held Undo to one step
       // per delay; Restart uses GetButtonDown and fires once per press.
       if(Input.GetButton("Undo") && !isUndo && !isPlayerMoving)
        {
            isUndo = true;
            UndoMove();
            // Scenes without buttons skip the physics wait and the reset work.
            StartCoroutine(ButtonList.Count > 0 ? DetectAllButtonsAndUndoDelay() : UndoDelay());
        }
        if (Input.GetButtonDown("Restart") && !isPlayerMoving)
        {
            Restart();
            // Pushing the restored state makes restart undoable: the next undo pops it and loads
            // the state from before the restart. With no restart point reached, Restart only logs,
            // and the push adds a copy of the current scene, which one undo then removes with no
            // visible change.
            SaveGameState();
            StartCoroutine(ButtonList.Count > 0 ? DetectAllButtonsAndUndoDelay() : UndoDelay());
        }
    }

    /// <summary>
    /// Explodes each active bubble that has not exploded yet.
    /// </summary>
    public static void ExplodeBubbles()
    {
        foreach (var b in BubblesList)
        {
            if(b.activeInHierarchy && !b.GetComponent<BubbleSpace.BubbleBubble>().IsExploded)
            {
                b.GetComponent<BubbleSpace.BubbleBubble>().Explosion();
            }
        }
    }

    /// <summary>
    /// True while any bubble is exploding or moving, or any tagged box reports isBoxMoving; every
    /// Box-tagged object is read through BubbleBoxBase.
    /// </summary>
    public static bool AnyBoxMoving()
    {
        foreach (var b in BubblesList)
        {
            if (b.GetComponent<BubbleSpace.BubbleBubble>().IsExploding)
            {
                return true;
            }
            else if (b.GetComponent<BubbleSpace.BubbleBubble>().isBoxMoving)
            {
                return true;
            }
        }
        foreach(var b in BoxesList)
        {
            if (b.GetComponent<BubbleSpace.BubbleBoxBase>().isBoxMoving)
            {
                return true;
            }
        }
        return false;
    }

    IEnumerator UndoDelay()
    {
        yield return new WaitForSeconds(0.2f);
        isUndo = false;
    }

    IEnumerator DetectAllButtonsAndUndoDelay()
    {
        // Waits for a fixed update so a physics step runs with the just-loaded positions before
        // boxes and lights are reset and buttons re-detect boxes.
        yield return new WaitForFixedUpdate();
        ResetAllBoxes();
        ResetAllLight();
        DetectAllButtons();
        // This 0.2 s pause sets how often a held Undo repeats.
        yield return new WaitForSeconds(0.2f);
        isUndo = false;
    }
    /*             保存当前状态 */
    public static void SaveGameState()
    {
        savedStates.Push(GameState.GetCurrentState());
    }

    public static void SaveRestartState()
    {
        restartState = GameState.GetCurrentState();
    }

    /// <summary>
    /// Needs two entries because the top is the current state. Example: Awake pushes S0 and a step
    /// pushes S1; undo pops S1 and loads S0 through Peek, leaving [S0] as the current entry, and a
    /// second undo only logs.
    /// </summary>
    public static void UndoMove()
    {
        if (savedStates.Count < 2)
        {
            Debug.Log("no moves to undo");
            return;
        }

        savedStates.Pop();
        savedStates.Peek().LoadGameState();
    }

    /// <summary>
    /// The restart snapshot is loaded but kept, so it can be reused until a newer restart point
    /// overwrites it.
    /// </summary>
    public static void Restart()
    {
        if(restartState == null)
        {
            Debug.Log("cant restart");
            return;
        }
        restartState.LoadGameState();
    }

    /// <summary>
    /// Clears CanMove and isVisited through the Box component on every tagged box;
    /// ResetAllCreaterBoxes does the same through CreaterBox.
    /// </summary>
    public static void ResetAllBoxes()
    {
        foreach (var b in BoxesList)
        {
            Box box = b.GetComponent<Box>();
            box.CanMove = true;
            box.isVisited = false;
        }
    }

    public static void ResetAllCreaterBoxes()
    {
        foreach (var b in BoxesList)
        {
            CreaterBox box = b.GetComponent<CreaterBox>();
            box.CanMove = true;
            box.isVisited = false;
        }
    }

    /// <summary>
    /// Deactivates a child named Light on each tagged box that has one.
    /// </summary>
    public static void ResetAllLight()
    { 
        foreach(var b in BoxesList)
        {
            if(b.transform.Find("Light") != null)
            {
                b.transform.Find("Light").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The list variants touch only the boxes passed in, unlike the scene-wide resets.
    /// </summary>
    public static void ResetAllVisitedBoxes(List<Box> boxes)
    {
        foreach (var box in boxes)
        {
            box.isVisited = false;
        }
    }

    public static void ResetAllVisitedCreaterBoxes(List<CreaterBox> boxes)
    {
        foreach (var box in boxes)
        {
            box.isVisited = false;
        }
    }

    public static void ResetAllMovableBoxes(List<Box> boxes)
    {
        foreach (var box in boxes)
        {
            box.CanMove = true;
        }
    }

    public static void ResetAllMovableCreaterBoxes(List<CreaterBox> boxes)
    {
        foreach (var box in boxes)
        {
            box.CanMove = true;
        }
    }


    public static void DetectAllButtons()
    {
        foreach (var b in ButtonList)
        {
            b.GetComponent<Button>().DetectBoxes();
        }
    }
}

/// <summary>
/// Snapshot of the player and all saved boxes. Positions share one queue while per-kind flags go
/// into separate queues, so a restore depends on meeting the same components in the same order.
/// </summary>
[System.Serializable]
public class GameState
{
    public Vector3 playerPos;
    public Queue<Vector3> boxPositions;
    public Queue<bool> isBoxesInSea;
    public Queue<bool> isBoxesInEmpty;
    public Queue<bool> isBubbleExploded;
    public Queue<bool> isBubbleExplosion;

    public static GameState GetCurrentState()
    {
        GameState state = new GameState();

        state.boxPositions = new Queue<Vector3>();
        state.isBoxesInSea = new Queue<bool>();
        state.isBoxesInEmpty = new Queue<bool>();
        state.isBubbleExploded = new Queue<bool>();
        state.isBubbleExplosion = new Queue<bool>();

        // If several elements are marked Player, the last one's position is kept.
        foreach (var element in GameManager.ElementsToSaveOnScene)
        {
            if (element.type == SavedElement.Type.Player)
            {
                state.playerPos = element.transform.position;
            }
            else if (element.type == SavedElement.Type.Box)
            {
                state.boxPositions.Enqueue(element.transform.position);
                // Bubble boxes store isInEmpty, bubbles two flags, and sea and strong-man boxes whether
                // they are in the sea. Each queue only gets entries for its own kind.
                if (element.gameObject.GetComponent<BubbleSpace.BubbleBox>() != null)
                {
                    // Only the first matching component is recorded, in the order BubbleBox,
                    // CreaterBox, StrongManBox, BubbleBubble; LoadGameState checks them in the
                    // same order, which keeps the queues aligned.
                    state.isBoxesInEmpty.Enqueue(element.gameObject.GetComponent<BubbleSpace.BubbleBox>().isInEmpty);
                }
                else if (element.gameObject.GetComponent<CreaterBox>() != null)
                {
                    // CreaterBox and StrongManBox flags share this queue, interleaved in element
                    // order.
                    state.isBoxesInSea.Enqueue(element.gameObject.GetComponent<CreaterBox>().IsInSea);
                }
                else if (element.gameObject.GetComponent<StrongManBox>() != null)
                {
                    state.isBoxesInSea.Enqueue(element.gameObject.GetComponent<StrongManBox>().IsInSea);
                }
                else if (element.gameObject.GetComponent<BubbleSpace.BubbleBubble>() != null)
                {
                    state.isBubbleExploded.Enqueue(element.gameObject.GetComponent<BubbleSpace.BubbleBubble>().IsExploded);
                    state.isBubbleExplosion.Enqueue(element.gameObject.GetComponent<BubbleSpace.BubbleBubble>().IsExplosion);
                }
            }
        }

        return state;
    }

    /// <summary>
    /// Dequeues from copies so the stored queues survive and the snapshot can be loaded again, as
    /// the Peek in UndoMove and the kept restart state both need.
    /// </summary>
    public void LoadGameState()
    {
        var copyBoxPositions = new Queue<Vector3>(boxPositions);
        var copyIsBoxesInEmpty = new Queue<bool>(isBoxesInEmpty);
        var copyIsBoxesInSea = new Queue<bool>(isBoxesInSea);
        var copyIsBubbleExploded = new Queue<bool>(isBubbleExploded);
        var copyIsBubbleExplosion = new Queue<bool>(isBubbleExplosion);

        foreach (var element in GameManager.ElementsToSaveOnScene)
        {
            if (element.type == SavedElement.Type.Player)
            {
                element.transform.position = playerPos;
            }
            else if(element.type == SavedElement.Type.Box)
            {
                // Each Box element takes the next saved position; more Box elements than saved
                // entries would make Dequeue throw on an empty queue.
                element.transform.position = copyBoxPositions.Dequeue();
                if (element.gameObject.GetComponent<BubbleSpace.BubbleBox>() != null)
                {
                    element.gameObject.GetComponent<BubbleSpace.BubbleBox>().isInEmpty = copyIsBoxesInEmpty.Dequeue();
                    // A bubble box in the empty state is hidden by deactivating its object.
                    element.gameObject.SetActive(!element.gameObject.GetComponent<BubbleSpace.BubbleBox>().isInEmpty);
                }
                else if (element.gameObject.GetComponent<CreaterBox>() != null)
                {
                    element.gameObject.GetComponent<CreaterBox>().IsInSea = copyIsBoxesInSea.Dequeue();
                    element.gameObject.GetComponent<CreaterBox>().ChangeSeaState();
                }
                else if (element.gameObject.GetComponent<StrongManBox>() != null)
                {
                    // Sets the layer, tag and transparency that StrongManBox.IsBoxInSea gives a box
                    // entering or leaving the sea.
                    StrongManBox box = element.gameObject.GetComponent<StrongManBox>();
                    box.IsInSea = copyIsBoxesInSea.Dequeue();
                    box.gameObject.layer = LayerMask.NameToLayer(box.IsInSea ? "BoxInSea" : "Box");
                    box.gameObject.tag = box.IsInSea ? "BoxInSea" : "Box";
                    Color color = box.GetComponent<SpriteRenderer>().color;
                    color.a = box.IsInSea ? 0.5f : 1f;
                    box.GetComponent<SpriteRenderer>().color = color;
                }
                else if (element.gameObject.GetComponent<BubbleSpace.BubbleBubble>() != null)
                {
                    element.gameObject.GetComponent<BubbleSpace.BubbleBubble>().IsExploded = copyIsBubbleExploded.Dequeue();
                    element.gameObject.GetComponent<BubbleSpace.BubbleBubble>().IsExplosion = copyIsBubbleExplosion.Dequeue();
                    // An exploded bubble is hidden along with its separate sprite object.
                    element.gameObject.SetActive(!element.gameObject.GetComponent<BubbleSpace.BubbleBubble>().IsExploded);
                    element.gameObject.GetComponent<BubbleSpace.BubbleBubble>().sprite.SetActive(!element.gameObject.GetComponent<BubbleSpace.BubbleBubble>().IsExploded);
                }
            }

        }

    }
}
