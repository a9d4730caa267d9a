/*
 * Runs one pushable box on a tile grid. It uses short 2D physics probes to check whether a push
 * can go ahead, slides the box one cell at a time by lerping, and turns it into a half-transparent
 * sea platform once it and every box joined to it stand over sea. A chain of pushed boxes is
 * checked recursively ahead of the push by MoveDetect and halted recursively behind it by
 * StopBoxDetect. Several depth-first searches walk the four grid neighbours and share the
 * isVisited flag, and the sea searches call GameManager.ResetAllCreaterBoxes before they start. A
 * platform slides as a group: MoveBoxInSeaController gathers the joined platform boxes and
 * anything riding them, parents them to this box, moves one cell, and repeats until the group is
 * blocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CreaterBox : MonoBehaviour
{

    [HideInInspector] public List<Transform> WaitingBoxes;
    /// <summary>
    /// Set while either movement coroutine runs; BoxMoveController ignores new moves until it
    /// clears, and IsBoxInSea also clears it when the box sinks.
    /// </summary>
    [HideInInspector] public bool isBoxMoving = false;
    [HideInInspector] public bool isOrderToMove = false;
    [HideInInspector] public Vector3 MovingDirection;
    /// <summary>
    /// Written by MoveDetect when it hits something and forced false by StopBoxDetect; the
    /// movable-box searches only step into boxes whose flag is true.
    /// </summary>
    public bool CanMove = true;
    /// <summary>
    /// When IsLocked, a stop that spreads through this box is also passed to BoxLockedWith.
    /// </summary>
    public bool IsLocked;
    public CreaterBox BoxLockedWith = null;
    public bool IsInSea = false;
    [HideInInspector] public bool isFacingWall;
    /// <summary>
    /// Mark used by the depth-first searches; it is set on entry and never cleared in this class.
    /// </summary>
    [HideInInspector] public bool isVisited;
    [HideInInspector] public bool isAdded;

    /// <summary>
    /// Start and end of the current one-cell slide, shared by both movement coroutines.
    /// </summary>
    private Vector3 origPos, targetPos;

    /// <summary>
    /// The four grid neighbours, one unit away each, in the order the searches visit them.
    /// </summary>
    private Vector3[] dfsDirections = { Vector3.up, Vector3.right, Vector3.down, Vector3.left };

    private SpriteRenderer boxSprite;
    /// <summary>
    /// Boxes parented to this one for the current platform slide; each MoveBoxInSeaController call
    /// builds the list again.
    /// </summary>
    private List<CreaterBox> boxesMoveWith;

    void Start()
    {
        // Checks at scene start whether the box already sits in sea.
        FirstIsBoxInSea();
    }

    //Box bases move detect
    /// <summary>
    /// box can be moving or not
    /// </summary>
    public bool MoveDetect(Vector3 curDirection)
    {
        // Probes a small square 1.25 units ahead, past the edge of this box, so it sees the next
        // cell's box or wall and not itself. It returns false when a wall, or a box that cannot
        // move, is ahead, and CanMove carries the same result up the chain.
        Collider2D[] hitTable = Physics2D.OverlapBoxAll(transform.position + curDirection * 1.25f, new Vector2(0.1f,0.1f), 0, LayerMask.GetMask("Box", "Wall"));
        if (hitTable.Length > 0)
        {
            foreach (Collider2D hitCollider in hitTable)
            {
                if (hitCollider.tag == "Wall")
                {
                    CanMove = false;
                    return false;
                }
                // Any hit that is not a wall is taken to be a box and asked the same question in
                // the same direction, so a row is checked cell by cell to its far end. Example:
                // boxes A, B and C stand in a row before a wall; C sees the wall and returns
                // false, so B and then A return false as well.
                CanMove = hitCollider.gameObject.GetComponent<CreaterBox>().MoveDetect(curDirection);
                if (!CanMove)
                {
                    return false;
                }
            }
            // Every box hit can move.
            return true;
        }
        else // if there didn't hitted box, the method is true
        {
            // CanMove keeps its earlier value on this path, because only the hit branch writes it.
            return true;
        }
    }

    /// <summary>
    /// Box facing wall
    /// </summary>
    public bool DetectWall(Vector3 curDirection)
    {
        //throw raycast to front of box
        RaycastHit2D hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Wall"));
        //if there hit something then change bool to true
        if (hit.collider != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Same probe as DetectWall, which starts at the centre of the next cell and reaches only 0.1
    /// units, but here Underground also blocks, so a sea platform cannot slide onto it.
    /// </summary>
    public bool DetectWallInSea(Vector3 curDirection)
    {
        //throw raycast to front of box
        RaycastHit2D hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Wall", "Underground"));
        //if there hit something then change bool to true
        if (hit.collider != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Returns true when whatever stands on this platform box blocks the slide; otherwise it adds
    /// the boxes that ride along to movableBoxes and returns false. A 0.1-unit cast from this box's
    /// own centre finds a Box or Player that occupies the same cell, that is, one standing on the
    /// platform.
    /// </summary>
    public bool DetectOnBoxInSea(Vector3 curDirection, ref List<CreaterBox> movableBoxes)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Box", "Player"));
        if (hit.collider != null)
        {
            if (hit.collider.tag == "Box")
            {
                // The whole joined group of movable boxes rides along, not only the box on top,
                // and any member with Underground under it, or a wall or the player in front of
                // it, blocks the slide.
                List<CreaterBox> ridingBoxes = hit.collider.gameObject.GetComponent<CreaterBox>().MovableBoxDFS();
                List<CreaterBox> otherPlatformBoxes = new List<CreaterBox>();
                foreach (var item in ridingBoxes)
                {

                    if(Physics2D.Raycast(item.transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Underground")) || Physics2D.Raycast(item.transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Wall", "Player")))
                    {
                        return true;
                    }
                    else
                    {
                        RaycastHit2D boxInSea = Physics2D.Raycast(item.transform.position, Vector2.up, 0.1f, LayerMask.GetMask("BoxInSea"));
                        // A rider that also rests on another, unvisited platform drags that
                        // platform along through a full MoveInSeaDetect; if that platform is
                        // blocked it adds an empty list and does not block this one.
                        if (boxInSea.collider != null && !boxInSea.collider.gameObject.GetComponent<CreaterBox>().isVisited)
                        {
                            otherPlatformBoxes.AddRange(boxInSea.collider.gameObject.GetComponent<CreaterBox>().MoveInSeaDetect(curDirection));
                        }
                    }
                }
                movableBoxes.AddRange(ridingBoxes);
                movableBoxes.AddRange(otherPlatformBoxes);
                return false;
            }
            else
            {
                // The player stands on the platform, so the cell in front of the player is
                // checked: a wall there blocks, a box there is pushed along with its group, and an
                // empty cell lets the slide go on with nothing added.
                RaycastHit2D hit2 = Physics2D.Raycast(hit.collider.transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Wall", "Box"));
                if (hit2.collider != null)
                {
                    if (hit2.collider.tag == "Box")
                    {
                        List<CreaterBox> ridingBoxes = hit2.collider.gameObject.GetComponent<CreaterBox>().MovableBoxDFS();
                        List<CreaterBox> otherPlatformBoxes = new List<CreaterBox>();
                        foreach (var item in ridingBoxes)
                        {
                            if (Physics2D.Raycast(item.transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Underground")) || Physics2D.Raycast(item.transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Wall")))
                            {
                                return true;
                            }
                            else
                            {
                                RaycastHit2D boxInSea = Physics2D.Raycast(item.transform.position, Vector2.up, 0.1f, LayerMask.GetMask("BoxInSea"));
                                if (boxInSea.collider != null && !boxInSea.collider.gameObject.GetComponent<CreaterBox>().isVisited)
                                {
                                    otherPlatformBoxes.AddRange(boxInSea.collider.gameObject.GetComponent<CreaterBox>().MoveInSeaDetect(curDirection));
                                }
                            }
                        }
                        movableBoxes.AddRange(ridingBoxes);
                        movableBoxes.AddRange(otherPlatformBoxes);
                        return false;
                    }
                    else
                        return true;
                }
                else return false;
            }
        }
        else return false;
    }

    /// <summary>
    /// Marks this box as unable to move and spreads that backward along the push, to its locked
    /// partner and to the box in the cell behind it, found by a short cast from one unit back
    /// toward this box. The CanMove checks before each recursion stop it from looping, for example
    /// between two boxes locked to each other.
    /// </summary>
    public void StopBoxDetect(Vector3 curDirection)
    {
        CanMove = false;
        if (IsLocked && BoxLockedWith.CanMove)
        {
            BoxLockedWith.StopBoxDetect(curDirection);
        }
        RaycastHit2D hit = Physics2D.Raycast(transform.position - curDirection, curDirection, 0.1f, LayerMask.GetMask("Box"));
        if (hit.collider != null)
        {
            if (hit.collider.GetComponent<CreaterBox>().CanMove)
            {
                hit.collider.GetComponent<CreaterBox>().CanMove = false;
                hit.collider.GetComponent<CreaterBox>().StopBoxDetect(curDirection);
            }
        }
    }

    /// <summary>
    /// Collects this box, if it can move, and every box reachable through movable neighbours; a
    /// neighbour that cannot move is neither added nor walked through. A box already visited
    /// returns an empty list.
    /// </summary>
    public List<CreaterBox> MovableBoxDFS()
    {
        List<CreaterBox> boxes = new List<CreaterBox>();
        if(!isVisited)
        {
            isVisited = true;
            if (CanMove)
            {
                boxes.Add(this);
            }
            foreach (var direction in dfsDirections)
            {
                // The cast starts at the neighbour cell's centre, so it picks up a box there
                // without touching this one.
                RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));
                if (hit.collider != null && !hit.collider.gameObject.GetComponent<CreaterBox>().isVisited && hit.collider.gameObject.GetComponent<CreaterBox>().CanMove)
                {
                    boxes.AddRange(hit.collider.gameObject.GetComponent<CreaterBox>().MovableBoxDFS());
                }
            }
        }
        return boxes;
    }
    
    /// <summary>
    /// Gathers the joined platform from this box and checks every platform box for a wall or
    /// Underground ahead and for riders that block. Any block makes the whole result empty, and
    /// then nothing moves; otherwise the list holds the platform boxes followed by their riders.
    /// </summary>
    public List<CreaterBox> MoveInSeaDetect(Vector3 curDirection)
    {
        List<CreaterBox> platformBoxes = MovableBoxInSeaDFS();
        List<CreaterBox> carriedBoxes = new List<CreaterBox>();
        
        foreach(var item in platformBoxes)
        {
            if(item.DetectWallInSea(curDirection))
            {
                return new List<CreaterBox>();
            }
            if (item.DetectOnBoxInSea(curDirection, ref carriedBoxes))
            {
                return new List<CreaterBox>();
            }
        }
        platformBoxes.AddRange(carriedBoxes);
        return platformBoxes;
    }
    
    /// <summary>
    /// Unlike MovableBoxDFS, this takes every joined BoxInSea box, whatever its CanMove value.
    /// </summary>
    public List<CreaterBox> MovableBoxInSeaDFS()
    {
        List<CreaterBox> boxes = new List<CreaterBox>();
        if (!isVisited)
        {
            isVisited = true;
            boxes.Add(this);
            foreach (var direction in dfsDirections)
            {
                RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("BoxInSea"));
                if (hit.collider != null && !hit.collider.gameObject.GetComponent<CreaterBox>().isVisited)
                {
                    boxes.AddRange(hit.collider.gameObject.GetComponent<CreaterBox>().MovableBoxInSeaDFS());
                }
            }
        }      
        return boxes;
    }

    //Move Box Controller
    public void BoxMoveController(Vector3 direction, float timeToMove)
    {
        // Requests that arrive while a slide runs are dropped, not queued.
        if(!isBoxMoving)
        {
            StartCoroutine(MoveBox(direction, timeToMove));
        }
    }

    private IEnumerator MoveBox(Vector3 direction, float timeToMove)
    {
        isBoxMoving = true;
        float elapsedTime = 0;
        origPos = transform.position;
        targetPos = origPos + direction;
        while (elapsedTime < timeToMove)
        {
            // Example: with timeToMove 0.2 at 60 frames per second the loop runs about twelve
            // frames, each moving roughly a twelfth of the way.
            transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / timeToMove));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact cell, because the last lerp step stops short of 1.
        transform.position = targetPos;
        isBoxMoving = false;
        // After each push the box checks whether it now stands over sea and should become a
        // platform.
        IsBoxInSea();
    }

    public void MoveBoxInSeaController(Vector3 direction, float timeToMove)
    {
        boxesMoveWith = new List<CreaterBox>();
        // Called before the search, because the search skips any box already marked isVisited.
        GameManager.ResetAllCreaterBoxes();
        List<CreaterBox> movedBoxes = MoveInSeaDetect(direction);
        foreach (var item in movedBoxes)
        {
            // Each box in the group except this one, matched by name, is parented to this box so
            // it follows the slide.
            if (item.gameObject.name != gameObject.name)
            {
                boxesMoveWith.Add(item);
                item.transform.SetParent(transform);
            }
        }
        // An empty list means the platform is blocked, and that also ends the chain of slides that
        // GridMoveBoxInSea starts.
        if (movedBoxes.Count > 0)
        {
            StartCoroutine(GridMoveBoxInSea(direction, timeToMove));
        }
    }

    public IEnumerator GridMoveBoxInSea(Vector3 direction, float timeToMove)
    {
        isBoxMoving = true;
        float elapsedTime = 0;
        origPos = transform.position;
        targetPos = origPos + direction;
        Transform manParent = transform;
        // A player standing in this cell is parented to this box for the slide and given back its
        // old parent afterwards.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Player"));
        if (hit.collider != null)
        {
            manParent = hit.collider.transform.parent;
            hit.collider.transform.SetParent(transform);
        }
        while (elapsedTime < timeToMove)
        {
            transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / timeToMove));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.position = targetPos;
        if(hit.collider != null)
        {
            hit.collider.transform.SetParent(manParent);
        }
        
        isBoxMoving = false;
        foreach(var item in boxesMoveWith)
        {
            // Riders are placed under this box's parent.
            item.transform.SetParent(transform.parent);
        }
        // Calls the controller again with the same direction, so the platform keeps sliding cell
        // by cell until MoveInSeaDetect finds it blocked.
        MoveBoxInSeaController(direction, timeToMove);
    }

    /// <summary>
    /// Checking box touching with another
    /// </summary>
    public List<CreaterBox> ButtonBoxDFS(GameObject anotherBox, ref bool isConnect)
    {
        // Returns the group of movable boxes joined to this one and sets isConnect when a box
        // named like anotherBox is in it. The flag is set here without being checked first, so the
        // starting box is walked even if already marked, and the flags have to be clear before the
        // call.
        isVisited = true;
        List<CreaterBox> boxes = new List<CreaterBox>();
        boxes.Add(this);
        if(gameObject.name == anotherBox.name)
        {
            isConnect = true;
        }
        foreach (var direction in dfsDirections)
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));
            if (hit.collider != null && !hit.collider.gameObject.GetComponent<CreaterBox>().isVisited && hit.collider.gameObject.GetComponent<CreaterBox>().CanMove)
            {
                boxes.AddRange(hit.collider.gameObject.GetComponent<CreaterBox>().ButtonBoxDFS(anotherBox, ref isConnect));
            }   
        }
        return boxes;
    }

    public void FirstIsBoxInSea()
    {
        // The sprite is cached before the first check, because ChangeSeaState reads boxSprite.
        boxSprite = GetComponent<SpriteRenderer>();
        IsBoxInSea();
    }
    public void IsBoxInSea()
    {
        if (Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Sea")).collider != null)
        {
            // A box already on the BoxInSea layer finds its own collider here, so a box sinks only
            // once and never sinks onto an existing platform.
            if (!Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("BoxInSea")))
            {
                GameManager.ResetAllCreaterBoxes();
                // Only this box changes state here, and only when its whole joined group stands
                // over sea; each other box changes when its own check runs.
                if (IsBoxInSeaDFS())
                {
                    isBoxMoving = false;
                    IsInSea = true;
                    ChangeSeaState();
                }             
            }
        }
        else if(IsInSea)
        {
            // A platform that has moved off the sea turns back into an ordinary box.
            IsInSea = false;
            ChangeSeaState();
        }
    }
    public bool IsBoxInSeaDFS()
    {
        // Returns true only when this box and every box joined to it through unvisited neighbours
        // lie over sea with no platform already in their cell. Example: for two adjacent boxes,
        // one over sea and one over ground, it returns false from either of them. A neighbour that
        // was already visited counts as fine.
        isVisited = true;
        if (Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Sea")).collider != null)
        {
            if (Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("BoxInSea")))
            {
                return false;
            }
            foreach (var direction in dfsDirections)
            {
                bool result = true;
                RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));
                if (hit.collider != null && !hit.collider.gameObject.GetComponent<CreaterBox>().isVisited)
                {
                    result = hit.collider.gameObject.GetComponent<CreaterBox>().IsBoxInSeaDFS();
                }
                if(result == false)
                    return false;
            }
            return true;
        }
        else
            return false;
    }

    public void ChangeSeaState()
    {
        if (IsInSea)
        {
            // The other casts find the box by the BoxInSea layer, and the tag is read as
            // "BoxInSea".
            gameObject.layer = LayerMask.NameToLayer("BoxInSea");
            gameObject.tag = "BoxInSea";
            Color color = boxSprite.color;
            color.a = 0.5f;
            boxSprite.color = color;
            // Half transparent and drawn at sorting order -5, behind sprites at order 0 in the
            // same sorting layer.
            boxSprite.sortingOrder = -5;
        }
        else
        {
            // Back on the Box layer, so pushes and searches find the box again.
            gameObject.layer = LayerMask.NameToLayer("Box");
            gameObject.tag = "Box";
            Color color = boxSprite.color;
            color.a = 1f;
            boxSprite.color = color;
            boxSprite.sortingOrder = 0;
        }
    }
}
