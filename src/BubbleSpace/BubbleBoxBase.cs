/*
 * Provides shared grid-box motion. AddForce accumulates a push, and BoxMoveController starts
 * MoveBox. MoveBox slides half a cell, checks the destination for boxes, and then either finishes
 * the step or slides back. isBoxMoving blocks overlapping runs, and each finished move triggers
 * GameManager.ExplodeBubbles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleSpace
{
public class BubbleBoxBase : MonoBehaviour
{
  
    [HideInInspector]
    public List<Transform> WaitingBoxes;
    [HideInInspector]
    public bool isBoxMoving,isForceMoving;
    public bool CanMove = true;

    [HideInInspector]
    public Vector3 MovingDirection, forceDirection;
    [HideInInspector]
    public float TimeToMove;
    /// <summary>
    /// These are scratch positions for the running MoveBox; isBoxMoving keeps a second run from
    /// overwriting them.
    /// </summary>
    Vector3 origPos, targetPos,halfTargetPos;

    void Start()
    {

       forceDirection = Vector3.zero;
    }
    public virtual List<BubbleBoxBase> MoveDetect(Vector3 curDirection, ref bool canMove)
    {
        return null;
    }
    #region  box force
    public void AddForce(Vector3 direction, float timeToMove)
    {

        TimeToMove = timeToMove;
        // Each axis sums only while the result stays strictly inside ±1.5, so unit pushes saturate
        // at ±1. For example, x=1 plus 1 is dropped, while x=1 plus -1 gives 0.
        if ((direction.x + forceDirection.x)<1.5 && (direction.x + forceDirection.x)>-1.5)
        {
            forceDirection.x = direction.x + forceDirection.x;
        }
        if ((direction.y + forceDirection.y)<1.5 && (direction.y + forceDirection.y)>-1.5)
        {
            forceDirection.y = direction.y + forceDirection.y;
        }
    }
    #endregion
    #region box movement
    public void BoxMoveController(Vector3 direction, float timeToMove)
    {
        // Calls made during a move are ignored, not queued.
        if (!isBoxMoving)
        {
            StartCoroutine(MoveBox(direction, timeToMove));
        }

    }
    protected IEnumerator MoveBox(Vector3 direction, float timeToMove)
    {
        isBoxMoving = true;
        float elapsedTime = 0;
        origPos = transform.position;
        // The step is split into two halves; with timeToMove 0.2, each half lasts 0.1 s.
        halfTargetPos = origPos + 0.5f * direction;
        targetPos = origPos + direction;
        while (elapsedTime < timeToMove * 0.5f)
        {
            transform.position = Vector3.Lerp(origPos, halfTargetPos, elapsedTime / (timeToMove * 0.5f));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // This snap is needed because the last loop frame leaves t below 1.
        transform.position = halfTargetPos;
        elapsedTime = 0;
        //如果前方重合超过一个物体，盒子返回
        Collider2D[] colliders;
        colliders = Physics2D.OverlapBoxAll(targetPos, new Vector2(0.8f, 0.8f), 0f, LayerMask.GetMask("Box"));
        if (colliders.Length > 1)
        {
            while (elapsedTime < timeToMove * 0.5f)
            {
                transform.position = Vector3.Lerp(halfTargetPos, origPos, elapsedTime / (timeToMove * 0.5f));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            transform.position = origPos;
        }
        else
        {
            while (elapsedTime < timeToMove * 0.5f)
            {
                transform.position = Vector3.Lerp(halfTargetPos, targetPos, elapsedTime / (timeToMove * 0.5f));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            transform.position = targetPos;
        }


        // The flag is cleared first, so the follow-up calls may start a new move.
        isBoxMoving = false;
        GameManager.ExplodeBubbles();
        if (gameObject.tag == "Box") gameObject.GetComponent<BubbleBox>().IsBoxInEmpty();
    }
    #endregion
}
}
