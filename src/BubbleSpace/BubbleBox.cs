/*
 * Handles a grid box that can be pushed one cell, moved by accumulated force, dropped into empty
 * cells, and animated with directional feedbacks. MoveDetect probes the next cell and returns the
 * boxes that should move. BoxMoveByForce turns forceDirection into a single step, collects boxes
 * through MoveDetect and passes each one to the base BoxMoveController. When a move ends, the base
 * coroutine calls IsBoxInEmpty, which may disable the box. A locked box checks its partner first
 * and is blocked whenever the partner is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleSpace
{
public class BubbleBox : BubbleBoxBase
{
    /// <summary>
    /// When true, BoxLockedWith must be set, because MoveDetect recurses into it before checking
    /// this box.
    /// </summary>
    public bool IsLocked;
    public BubbleBoxBase BoxLockedWith;
    /// <summary>
    /// isInEmpty is set only by IsBoxInEmpty. The other flags are not written in this class.
    /// </summary>
    [HideInInspector]
    public bool isFacingWall, isVisited, isAdded, isInEmpty;

    public MoreMountains.Feedbacks.MMF_Player UpFeedback;
    public MoreMountains.Feedbacks.MMF_Player DownFeedback;
    public MoreMountains.Feedbacks.MMF_Player LeftFeedback;
    public MoreMountains.Feedbacks.MMF_Player RightFeedback;
    public MoreMountains.Feedbacks.MMF_Player FallFeedback;
    #region box movement
    /// <summary>
    /// Returns the boxes to move for one step. An empty list means the step is blocked. canMove is
    /// written only when a bubble is hit.
    /// </summary>
    public override List<BubbleBoxBase> MoveDetect(Vector3 curDirection, ref bool canMove)
    {
        //先判断是否有绑定了箱子
        List<BubbleBoxBase> allBoxes = new List<BubbleBoxBase>();
        if (IsLocked)
        {
            bool partnerCanMove = true;
            // An empty result means the partner is blocked, so this box stops too without casting
            // its own ray.
            allBoxes.AddRange(BoxLockedWith.MoveDetect(curDirection, ref partnerCanMove));
            if (allBoxes.Count == 0) return allBoxes;
        }

        RaycastHit2D hit;
        // The ray starts one unit ahead with length 0.1, so it sees only the next grid cell. For
        // example, moving right from (2,3), it starts at (3,3).
        hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Box", "Wall", "Bubble", "Spike", "Player"));
        if (hit.collider != null)
        {
            if (hit.collider.tag == "Box" || hit.collider.tag == "Wall" || hit.collider.tag == "Player" || hit.collider.tag == "Spike")
            {
                return new List<BubbleBoxBase>();
            }
            else
            {
                // Any other hit is treated as a bubble and exploded. This box only plays its nudge
                // feedback and is not added, so it stays put while a locked partner's boxes still
                // move.
                hit.collider.gameObject.GetComponent<BubbleBubble>().IsExplosion = true;
                hit.collider.gameObject.GetComponent<BubbleBubble>().PlayFeedback(curDirection);
                hit.collider.gameObject.GetComponent<BubbleBubble>().Explosion();
                canMove = true;
                Debug.Log(gameObject.name + "播放位移动画");
                PlayFeedback(curDirection);
                return allBoxes;
            }
        }
        allBoxes.Add(this);

        return allBoxes;
    }
    #endregion
    #region move by force
    /// <summary>
    /// Returns true when the next cell is free or holds a bubble. A bubble is flagged for explosion
    /// but not exploded here.
    /// </summary>
    private bool ForwardDetect(Vector3 curDirection)
    {
        RaycastHit2D hit;
        hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Box", "Wall", "Bubble", "Spike", "Player"));
        if (hit.collider != null)
        {
            if (hit.collider.tag == "Bubble")
            {
                hit.collider.gameObject.GetComponent<BubbleBubble>().IsExplosion = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Diagonal force moves diagonally only if both axis cells are passable. Otherwise it uses x
    /// when x is free, else y. For example, force (1,-1,0) with a wall on the right gives dir
    /// (0,-1,0).
    /// </summary>
    public void BoxMoveByForce()
    {
        bool canMove = true;
        Vector3 dir;
        List<BubbleBoxBase> allBoxes = new List<BubbleBoxBase>();

        if (forceDirection.y != 0 && forceDirection.x != 0)//两个轴向都有力
        {
            bool canMoveX = ForwardDetect(new Vector3(forceDirection.x, 0, 0));
            bool canMoveY = ForwardDetect(new Vector3(0, forceDirection.y, 0));
            if (canMoveX && canMoveY)
            {
                allBoxes.AddRange(MoveDetect(forceDirection, ref canMove));
                dir = forceDirection;
            }
            else
            {
                if (canMoveX)
                {
                    allBoxes.AddRange(MoveDetect(new Vector3(forceDirection.x, 0, 0), ref canMove));
                    dir = new Vector3(forceDirection.x, 0, 0);
                }
                else
                {
                    allBoxes.AddRange(MoveDetect(new Vector3(0, forceDirection.y, 0), ref canMove));
                    dir = new Vector3(0, forceDirection.y, 0);
                }
            }
        }
        else
        {
            allBoxes.AddRange(MoveDetect(forceDirection, ref canMove));
            dir = forceDirection;
        }
        foreach (var box in allBoxes)
        {
            box.BoxMoveController(dir, 0.2f);
            // Force is cleared on every moved box so the same push is not applied again.
            box.forceDirection = Vector3.zero;
        }

    }
    #endregion
    #region box fall
    public void IsBoxInEmpty()
    {
        RaycastHit2D hit;
        // Probes the box's own cell against the Empty layer.
        hit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Empty"));
        if (hit.collider != null)
        {
            isInEmpty = true;
            FallFeedback.PlayFeedbacks();
            StartCoroutine(DelayFall());
        }
    }
    IEnumerator DelayFall()
    {
        // The delay lets FallFeedback play before the box is disabled.
        yield return new WaitForSeconds(0.2f);
        gameObject.SetActive(false);
    }
    #endregion
    #region feedback
    /// <summary>
    /// Matches exact unit vectors only, so a diagonal or zero direction plays nothing.
    /// </summary>
    public void PlayFeedback(Vector3 direction)
    {
        if (direction == Vector3.up)
        {
            UpFeedback.PlayFeedbacks();
        }
        else if (direction == Vector3.down)
        {
            DownFeedback.PlayFeedbacks();
        }
        else if (direction == Vector3.left)
        {
            LeftFeedback.PlayFeedbacks();
        }
        else if (direction == Vector3.right)
        {
            RightFeedback.PlayFeedbacks();
        }
    }
    #endregion
}
}
