/*
 * Moves pushable boxes on a grid. A push passes along a line of touching boxes to the front one,
 * which keeps going until sand, sea or a blocked search stops it. Boxes in a locked group share a
 * parent carrying LockedBoxes and are checked together. A box that ends on a free sea cell becomes
 * a floating box on the BoxInSea layer, with its own search and movement. Each controller runs a
 * recursive search that fills a list of boxes, starts a grid-move coroutine for every box in it,
 * and a finished coroutine may call its controller again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrongManBox : MonoBehaviour
{
    [HideInInspector]
    public List<Transform> WaitingBoxes;
    [HideInInspector]
    public bool isBoxMoving, BoxMoving;
    [HideInInspector]
    public Vector3 MovingDirection;
    [HideInInspector]
    public float TimeToMove;
    public bool IsLocked;
    /// <summary>
    /// These lists are filled in Start from every child of the group's parent, this box included;
    /// the names tell whether a raycast hit belongs to this group.
    /// </summary>
    private List<string> lockedBoxesName = new List<string>();
    private List<StrongManBox> lockedBoxes = new List<StrongManBox>();
    public GameObject lockedBoxesLeader;
    [HideInInspector]
    public bool isFacingWall, isVisited, isAdded;
    [HideInInspector]
    public bool IsInSea, IsOnSand;

    Vector3 origPos;
    Vector3 targetPos;
    SpriteRenderer boxSprite;
    void Start()
    {
        boxSprite = GetComponent<SpriteRenderer>();
        IsBoxInSea();
        // A locked box must be the child of an object that has a LockedBoxes component.
        if (IsLocked)
        {
            lockedBoxesLeader = transform.parent.gameObject;
            for (int i = 0; i < lockedBoxesLeader.transform.childCount; i++)
            {
                Transform child = lockedBoxesLeader.transform.GetChild(i);
                lockedBoxesName.Add(child.gameObject.name);
                lockedBoxes.Add(child.gameObject.GetComponent<StrongManBox>());
            }
        }
    }

    void Update()
    {

    }

    Vector3[] dfsDirections = {Vector3.up, Vector3.right, Vector3.down, Vector3.left};
    public bool MovableBoxesDetect(Vector3 curDirection, ref List<StrongManBox> movableBoxes, ref bool canThisBoxMove)
    {
        // The first member of a group that a search reaches marks the group visited. Searches that
        // come back through another member then take the single-box path instead of restarting the
        // group check.
        if (IsLocked && !lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited)
        {
            lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited = true;
            bool canAllBoxesMove = true, canThisBoxesMove = true;
            List<StrongManBox> _movableBoxes = new List<StrongManBox>();
            foreach (StrongManBox box in lockedBoxes)
            {
                // A member whose next cell holds another member of its group runs no check of its
                // own and is not added here.
                RaycastHit2D hit = Physics2D.Raycast(box.transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Box"));
                if (hit.collider != null && hit.collider.gameObject.GetComponent<StrongManBox>().IsLocked && lockedBoxesName.Contains(hit.collider.gameObject.name))
                {
                    continue;
                }
                bool isThisBoxCanMove = true;
                // canAllBoxesMove keeps only the latest result, and the loop stops at the first
                // false, so it ends true only when every checked member's search succeeded.
                canAllBoxesMove = box.MovableBoxesDetect(curDirection, ref _movableBoxes, ref isThisBoxCanMove);
                if (!isThisBoxCanMove)
                {
                    canThisBoxesMove = false;
                }
                if (!canAllBoxesMove)
                {
                    break;
                }
            }
            // The flag is cleared again so that later searches enter the group branch afresh.
            lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited = false;
            // If any checked member had a box in front of it, every member is taken out of the
            // result, so the group stays put while boxes found ahead of it can still move.
            if (!canThisBoxesMove)
            {
                foreach (StrongManBox box in lockedBoxes)
                {
                    _movableBoxes.Remove(box);
                }
            }
            // A false result adds nothing, so a wall at the end of any checked member's line
            // cancels the boxes found for all members.
            if (canAllBoxesMove)    
            {
                movableBoxes.AddRange(_movableBoxes);
                return true;
            }
            return false;
        }
        else
        {
            // The ray starts inside the next cell, so it finds whatever occupies that cell.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Box", "Wall"));
            if (hit.collider != null)
            {
                if (hit.collider.tag == "Wall")
                {
                    canThisBoxMove = false;
                    return false;
                }
                // With a box ahead, this box stays where it is and the push passes on; only the
                // box at the front of a line is added. Example: for three boxes in a row with a
                // free cell past the third, the first two return through here and only the third
                // is added.
                canThisBoxMove = false;
                bool isThisBoxCanMove = true;
                return hit.collider.gameObject.GetComponent<StrongManBox>().MovableBoxesDetect(curDirection, ref movableBoxes, ref isThisBoxCanMove);
            }
            else
            {
                // This ray starts in the box's own cell, so it finds a floating box that shares
                // the cell. That box and the floating boxes it can push are added when their
                // search succeeds, and a failure there does not stop this box.
                RaycastHit2D seaHit = Physics2D.Raycast(transform.position, curDirection, 0.1f, LayerMask.GetMask("BoxInSea"));
                Debug.DrawLine(transform.position, transform.position + curDirection, Color.red);
                if (seaHit.collider != null)
                {
                    seaHit.collider.gameObject.GetComponent<StrongManBox>().MovableBoxesInSeaDetect(curDirection, ref movableBoxes);
                }
                canThisBoxMove = true;
                movableBoxes.Add(this);
                return true;
            }
        }
    }

    public bool MovableBoxesInSeaDetect(Vector3 curDirection, ref List<StrongManBox> movableBoxes)
    {
        // This is the same group check as in MovableBoxesDetect, but members are never removed and
        // siblings are recognised on the BoxInSea layer.
        if (IsLocked && !lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited)
        {
            lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited = true;
            bool canAllBoxesMove = true;
            List<StrongManBox> _movableBoxes = new List<StrongManBox>();
            foreach (StrongManBox box in lockedBoxes)
            {
                RaycastHit2D hit;
                hit = Physics2D.Raycast(box.transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("BoxInSea"));
                if (hit.collider != null && hit.collider.gameObject.GetComponent<StrongManBox>().IsLocked && lockedBoxesName.Contains(hit.collider.gameObject.name))
                {
                    continue;
                }
                canAllBoxesMove = box.MovableBoxesInSeaDetect(curDirection, ref _movableBoxes);
                if (!canAllBoxesMove)
                {
                    break;
                }
            }
            lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited = false;
            if (canAllBoxesMove)
            {
                movableBoxes.AddRange(_movableBoxes);
                return true;
            }
            return false;
        }
        else
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("BoxInSea", "Wall", "Underground"));
            if (hit.collider != null)
            {
                // Unlike the land search, every floating box in a row is added once the box ahead
                // of it is accepted, so the whole line moves. Any other hit, Wall, Underground or
                // untagged, stops the line.
                if (hit.collider.tag == "BoxInSea")
                {
                    bool canBoxAheadMove = hit.collider.gameObject.GetComponent<StrongManBox>().MovableBoxesInSeaDetect(curDirection, ref movableBoxes);
                    if (canBoxAheadMove)
                    {
                        movableBoxes.Add(this);
                    }
                    return canBoxAheadMove;
                }
                return false;
            }
            else
            {
                movableBoxes.Add(this);
                return true;
            }
        }
    }

    /// <summary>
    /// This is the floating-box version of MovableBoxesDetect: the push passes along a line of
    /// floating boxes, only the front box is added, and a Wall or Underground tag stops it.
    /// </summary>
    public bool NewMovableBoxesInSeaDetect(Vector3 curDirection, ref List<StrongManBox> movableBoxes, ref bool canThisBoxMove)
    {
        if (IsLocked && !lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited)
        {
            lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited = true;
            bool canAllBoxesMove = true, canThisBoxesMove = true;
            List<StrongManBox> _movableBoxes = new List<StrongManBox>();
            foreach (StrongManBox box in lockedBoxes)
            {
                RaycastHit2D hit = Physics2D.Raycast(box.transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("BoxInSea"));
                if (hit.collider != null && hit.collider.gameObject.GetComponent<StrongManBox>().IsLocked && lockedBoxesName.Contains(hit.collider.gameObject.name))
                {
                    continue;
                }
                bool isThisBoxCanMove = true;
                canAllBoxesMove = box.NewMovableBoxesInSeaDetect(curDirection, ref _movableBoxes, ref isThisBoxCanMove);
                if (!isThisBoxCanMove)
                {
                    canThisBoxesMove = false;
                }
                if (!canAllBoxesMove)
                {
                    break;
                }
            }
            // Clearing the flag lets the next drift step check the group again.
            lockedBoxesLeader.GetComponent<LockedBoxes>().IsVisited = false;
            if (!canThisBoxesMove)
            {
                foreach (StrongManBox box in lockedBoxes)
                {
                    _movableBoxes.Remove(box);
                }
            }
            if (canAllBoxesMove)
            {
                movableBoxes.AddRange(_movableBoxes);
                return true;
            }
            return false;
        }
        else
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("BoxInSea", "Wall", "Underground"));
            if (hit.collider != null)
            {
                if (hit.collider.tag == "Wall" || hit.collider.tag == "Underground")
                {
                    canThisBoxMove = false;
                    return false;
                }
                // This box stays, and the box ahead takes over the push.
                canThisBoxMove = false;
                bool isThisBoxCanMove = true;
                return hit.collider.gameObject.GetComponent<StrongManBox>().NewMovableBoxesInSeaDetect(curDirection, ref movableBoxes, ref isThisBoxCanMove);
            }
            else
            {
                movableBoxes.Add(this);
                return true;
            }
        }
    }

    public void MoveBoxController(Vector3 direction, float timeToMove)
    {
        
        List<StrongManBox> movableBoxes = new List<StrongManBox>();
        bool isThisBoxCanMove = true;
        // The returned value is ignored; a blocked search leaves the list empty, and then nothing
        // moves.
        MovableBoxesDetect(direction, ref movableBoxes, ref isThisBoxCanMove);
        foreach (StrongManBox box in movableBoxes)
        {
            // The flag must be set before the coroutine starts, because GridMoveBox reads it on
            // arrival to decide whether to continue. All coroutines run on this box, so they stop
            // if this object is deactivated or destroyed.
            box.isBoxMoving = true;
            StartCoroutine(box.GridMoveBox(direction, timeToMove));
        }
    }

    public IEnumerator GridMoveBox(Vector3 direction, float timeToMove)
    {
        float elapsedTime = 0f;
        origPos = transform.position;
        targetPos = origPos + direction;

        while (elapsedTime < timeToMove)
        {
            transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / timeToMove));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.position = targetPos;
        // A box that is already floating is not rechecked. A move onto sea or sand clears
        // isBoxMoving, and that ends the slide below.
        if (!IsInSea)
        {
            IsBoxInSea();
        }
        IsBoxOnSand();
        // A dry box off sand goes on sliding, because each finished cell starts another push step;
        // sand or sea ends it. The members of a locked group arrive in the same frame: after one more
        // frame the first of them starts the group's next step, and the others, moving again, leave it.
        if (isBoxMoving && !IsInSea && !IsOnSand)
        {
            isBoxMoving = false;
            yield return null;
            if (!isBoxMoving)
            {
                MoveBoxController(direction, timeToMove);
            }
        }
    }

    public void MoveBoxInSeaController(Vector3 direction, float timeToMove)
    {
        List<StrongManBox> movableBoxes = new List<StrongManBox>();
        bool isThisBoxCanMove = true;
        NewMovableBoxesInSeaDetect(direction, ref movableBoxes, ref isThisBoxCanMove);
        foreach (StrongManBox box in movableBoxes)
        {
            box.isBoxMoving = true;
            StartCoroutine(box.GridMoveBoxInSea(direction, timeToMove));
        }
    }

    public IEnumerator GridMoveBoxInSea(Vector3 direction, float timeToMove)
    {
        float elapsedTime = 0f;
        origPos = transform.position;
        targetPos = origPos + direction;
        // A player standing in this box's cell becomes its child for the move, so it rides along,
        // and gets its previous parent back on arrival.
        Transform manParent = transform;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Player"));
        if (hit.collider != null)
        {
            manParent = hit.collider.transform.parent;
            hit.collider.transform.SetParent(this.transform);
        }
        while (elapsedTime < timeToMove)
        {
            transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / timeToMove));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.position = targetPos;
        if (hit.collider != null)
        {
            hit.collider.transform.SetParent(manParent);
        }
        // Floating boxes drift on until the search finds no free box; as above, one member of a
        // locked group starts the group's next step.
        isBoxMoving = false;
        yield return null;
        if (!isBoxMoving)
        {
            MoveBoxInSeaController(direction, timeToMove);
        }
    }
    /// <summary>
    /// Called from Start and after a non-floating box's move. A box on a sea cell becomes floating
    /// only when no floating box is already there; otherwise it keeps the Box layer.
    /// </summary>
    public void IsBoxInSea()
    {
        RaycastHit2D seaHit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Sea"));
        if (seaHit.collider != null)
        {
            RaycastHit2D boxHit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("BoxInSea"));
            if (boxHit == false)
            {
                // The BoxInSea layer and tag take the box out of "Box" raycasts; half alpha shows
                // it is floating.
                this.gameObject.layer = LayerMask.NameToLayer("BoxInSea");
                this.gameObject.tag = "BoxInSea";
                Color color = boxSprite.color;
                color.a = 0.5f;
                boxSprite.color = color;
                isBoxMoving = false;
                IsInSea = true;
            }
        }
        else
        {
            // Only a box marked IsInSea is turned back into a solid Box with full alpha once it is
            // off the sea.
            if (IsInSea)
            {
                this.gameObject.layer = LayerMask.NameToLayer("Box");
                this.gameObject.tag = "Box";
                Color color = boxSprite.color;
                color.a = 1f;
                boxSprite.color = color;
                IsInSea = false;
            }
        }
    }

    /// <summary>
    /// Sand under the box clears isBoxMoving, which stops the slide in GridMoveBox; leaving sand
    /// clears IsOnSand.
    /// </summary>
    public void IsBoxOnSand()
    {
        RaycastHit2D sandHit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Sand"));
        if (sandHit.collider != null)
        {
            isBoxMoving = false;
            IsOnSand = true;
        }
        else
        {
            if (IsOnSand)
            {
                IsOnSand = false;
            }
        }
    }
}
