/*
 * Decides whether a grid box can be pushed, tweens it one cell, and gathers the boxes that touch
 * it. MoveDetect asks each box ahead in turn whether it can move, and StopBoxDetect freezes the
 * boxes behind a blocked one. The two searches collect connected groups through the shared CanMove
 * and isVisited flags. Neither flag is cleared in this class, so the caller must reset them before
 * a new push or search.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Feedbacks;
using System.Collections;

public class Box : MonoBehaviour
{
    [HideInInspector] public List<Transform> WaitingBoxes;
    [HideInInspector] public bool isBoxMoving = false;
    [HideInInspector] public Vector3 MovingDirection;

    public bool IsLocked = false;
    /// <summary>
    /// StopBoxDetect follows this partner whenever IsLocked is true, so it must be set before that.
    /// </summary>
    public Box BoxLockedWith;
    /// <summary>
    /// Written by MoveDetect and StopBoxDetect, and read by both searches as a filter; nothing here
    /// sets it back to true.
    /// </summary>
    public bool CanMove = true;
    [HideInInspector] public bool isFacingWall = false;

    [HideInInspector] public bool isVisited = false;
    [HideInInspector] public bool isAdded = false;
    /// <summary>
    /// This order decides the order of boxes in the lists that the searches return.
    /// </summary>
    private Vector3[] dfsDirections = new[] { Vector3.up, Vector3.right, Vector3.down, Vector3.left };

    Vector3 origPos;
    Vector3 targetPos;

    void Start()
    {
    }


    /// <summary>
    /// Recursive along the push line. With two boxes ahead of a wall, the far box sees the wall and
    /// returns false, and each earlier box stores that false in CanMove. An empty cell returns true
    /// without touching CanMove.
    /// </summary>
    public bool MoveDetect(Vector3 curDirection)
    {
        // Probes 1.25 units ahead with a 0.1 square, which lands inside the next cell.
        Collider2D[] BoxOrWallCol = Physics2D.OverlapBoxAll(transform.position + curDirection * 1.25f, new Vector2(0.1f, 0.1f), 0, LayerMask.GetMask("Box", "Wall"));
        if (BoxOrWallCol.Length > 0)
        {
            foreach (Collider2D InfluencedBox_Col in BoxOrWallCol)
            {
                if (InfluencedBox_Col.tag == "Wall")
                {
                    CanMove = false;
                    return false;
                }
                else
                {
                    // CanMove takes the result of the box ahead, so a blocked chain leaves every
                    // box in it marked false.
                    CanMove = InfluencedBox_Col.gameObject.GetComponent<Box>().MoveDetect(curDirection);
                    if (!CanMove)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        else
        {
            return true;
        }
    }

    public bool DetectWall(Vector3 curDirection)
    {
        // The ray starts at the next cell's centre and runs only 0.1 units, so it reports a wall
        // in the adjacent cell only.
        if (Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Wall")).collider != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Freezes this box, its locked partner, and the chain of boxes behind it, pushing from behind
    /// along curDirection. The CanMove checks end the recursion on cycles.
    /// </summary>
    public void StopBoxDetect(Vector3 curDirection)
    {
        CanMove = false;
        if (IsLocked && BoxLockedWith.CanMove)
        {
            BoxLockedWith.StopBoxDetect(curDirection);
        }
        // Casting from one cell back towards this box for 0.1 units hits only a box in the cell
        // directly behind.
        RaycastHit2D boxBehind = Physics2D.Raycast(transform.position - curDirection, curDirection, 0.1f, LayerMask.GetMask("Box"));
        if (boxBehind.collider != null && boxBehind.collider.GetComponent<Box>().CanMove)
        {
            boxBehind.collider.GetComponent<Box>().CanMove = false;
            boxBehind.collider.GetComponent<Box>().StopBoxDetect(curDirection);
        }
        return;
    }





    /// <summary>
    /// Depth-first collection of connected boxes. It skips visited and unmovable neighbours but
    /// still marks this box visited, so flags must be reset before each call.
    /// </summary>
    public List<Box> MovableBoxDFS()
    {
        isVisited = true;
        List<Box> BoxesWantToMove = new List<Box>();
        // A box that cannot move is not added but is still marked visited, and its neighbours are
        // still searched.
        if (CanMove)
        {
            BoxesWantToMove.Add(this);
        }
        foreach (Vector3 direction in dfsDirections)
        {
            // Starting at the neighbour's centre keeps this box's own collider out of the hit.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.GetComponent<Box>().isVisited == false && hit.collider.gameObject.GetComponent<Box>().CanMove == true)
                {
                    BoxesWantToMove.AddRange(hit.collider.gameObject.GetComponent<Box>().MovableBoxDFS());
                }
            }
        }
        return BoxesWantToMove;
    }

    public void BoxMoveController(Vector3 direction, float timeToMove)
    {
        // A box that is already tweening ignores new move requests until it finishes.
        if (!isBoxMoving)
        {
            StartCoroutine(MoveBox(direction, timeToMove));
        }
    }

    IEnumerator MoveBox(Vector3 direction, float timeToMove)
    {
        isBoxMoving = true;
        float elapsedTime = 0;

        origPos = transform.position;
        // direction is in world units, so a unit vector moves exactly one cell.
        targetPos = origPos + direction;

        while (elapsedTime < timeToMove)
        {
            // With timeToMove 0.2 and 0.05 s frames, t runs through 0, 0.25, 0.5 and 0.75, and the
            // final snap below finishes the move.
            transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / timeToMove));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.position = targetPos;
        isBoxMoving = false;
    }

    /// <summary>
    /// Same traversal but it keeps every reached box and sets isConnect when a box with
    /// anotherBox's name is in the group.
    /// </summary>
    public List<Box> ButtonBoxDFS(GameObject anotherBox, ref bool isConnect)
    {
        isVisited = true;
        List<Box> BoxesWantToMove = new List<Box>();
        // The starting box is always included, even when it cannot move.
        BoxesWantToMove.Add(this);
        // Matching by name means any box with that name sets isConnect.
        if (this.gameObject.name == anotherBox.name)
        {
            isConnect = true;
        }
        foreach (Vector3 direction in dfsDirections)
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));
            if (hit.collider != null)
            {
                // A neighbour that cannot move breaks the chain, so boxes reached only through it
                // count as not connected.
                if (hit.collider.gameObject.GetComponent<Box>().isVisited == false && hit.collider.gameObject.GetComponent<Box>().CanMove == true)
                {
                    BoxesWantToMove.AddRange(hit.collider.gameObject.GetComponent<Box>().ButtonBoxDFS(anotherBox, ref isConnect));
                }
            }
        }
        return BoxesWantToMove;
    }
}
