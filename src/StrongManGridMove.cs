/*
 * Reads axis input each frame and turns it into one grid step for the player, unless the target
 * cell holds a wall, a box, or sea with no floating box. MoveDetect decides the step through the
 * shared canMove flag. A push starts the box sliding through StrongManBox.MoveBoxController and
 * sends any floating box under the player the opposite way. After a finished step the game state
 * is saved and the restart point checked; a blocked attempt only waits TimeToMove and then frees
 * input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Feedbacks;

/// <summary>
/// Mover for the strong man: pushing sends the box away and pushes the player's raft back the other
/// way.
/// </summary>
public class StrongManGridMove : MonoBehaviour
{
    /// <summary>
    /// TimeToMove times the player's own step; BoxTimeToMove times each cell a pushed box or raft
    /// travels, and a slide repeats it cell after cell.
    /// </summary>
    public float TimeToMove, BoxTimeToMove;
    [SerializeField] Vector3 Direction;
    bool isMoving, canMove = true;
    float horizontal;
    float vertical;
    List<StrongManBox> BoxesWantToMove, BoxesCanMove, BoxesFacingWall;

    public MMF_Player UpFeedback;
    public MMF_Player DownFeedback;
    public MMF_Player LeftFeedback;
    public MMF_Player RightFeedback;

    Vector3 origPos, targetPos;

    void Start()
    {
        Direction = new Vector3(0, 0, 0);
        DetectRestartPoint();
    }

    void Update()
    {
        horizontal = Input.GetAxis("Horizontal");
        vertical = Input.GetAxis("Vertical");

        if (!isMoving)
        {
            // Horizontal input is tested first, so a diagonal press past the 0.1 dead zone on both
            // axes moves left or right.
            if (horizontal > 0.1f)
            {
                StartCoroutine(MovePlayer(Vector3.right));
            }
            else if (horizontal < -0.1f)
            {
                StartCoroutine(MovePlayer(Vector3.left));
            }
            else if (vertical > 0.1f)
            {
                StartCoroutine(MovePlayer(Vector3.up));
            }
            else if (vertical < -0.1f)
            {
                StartCoroutine(MovePlayer(Vector3.down));
            }
        }
    }

    IEnumerator MovePlayer(Vector3 direction)
    {
        // isMoving is set before the check so a blocked attempt waits TimeToMove and cannot fire
        // again every frame.
        isMoving = true;
        MoveDetect(direction);

        if (canMove)
        {
            // Only the shared GameManager flag is raised here, because isMoving was already set on
            // entry.
            GameManager.isPlayerMoving = true;
            float elapsedTime = 0f;
            origPos = transform.position;
            targetPos = origPos + direction;

            while (elapsedTime < TimeToMove)
            {
                transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / TimeToMove));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            transform.position = targetPos;
            isMoving = GameManager.isPlayerMoving = false;

            // Saving comes after the snap to targetPos, so the stored state holds the finished
            // cell.
            GameManager.SaveGameState();
            DetectRestartPoint();
        }
        else
        {
            // canMove must be reset here: MoveDetect sets it true only when stepping onto a
            // floating box, and an empty cell relies on it already being true.
            yield return new WaitForSeconds(TimeToMove);
            canMove = true;
            isMoving = false;
            yield break;
        }
    }

    void PlayFeedback(Vector3 direction)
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

    void MoveDetect(Vector3 direction)
    {
        RaycastHit2D hit;
        // The ray starts one cell ahead with 0.1 length, so it tests only the target cell.
        hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box", "Wall", "Sea"));
        // No hit means an empty cell, so canMove keeps its true value and the player steps.
        if (hit.collider != null)
        {
            // The tag decides the case, because one ray covers the Box, Wall and Sea layers at
            // once.
            if (hit.collider.tag == "Wall")
            {
                PlayFeedback(direction);
                // Pushing on a wall drives any raft under the player the opposite way, as a
                // recoil.
                BoxWithManMoveController(-direction, BoxTimeToMove);
                canMove = false;
                return;
            }
            else if (hit.collider.tag == "Sea")
            {
                // Sea can be entered only where a floating box sits.
                hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("BoxInSea"));
                if (hit.collider != null)
                {
                    // Stepping onto a raft plays no feedback and moves the player normally.
                    canMove = true;
                    return;
                }
                PlayFeedback(direction);
                canMove = false;
                return;
            }

            PlayFeedback(direction);

            // After a push the player stays put; box and raft move apart.
            canMove = false;
            BoxWithManMoveController(-direction, BoxTimeToMove);
            // Example: with the player on a raft at (0,0) pressing right and a box at (1,0), the
            // raft is sent left, carrying the player, while the box slides right from (1,0).
            hit.collider.gameObject.GetComponent<StrongManBox>().MoveBoxController(direction, BoxTimeToMove);
        }
    }

    void BoxWithManMoveController(Vector3 direction, float timeToMove)
    {
        // The short upward ray checks only the player's own cell; with no floating box there, the
        // recoil does nothing.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("BoxInSea"));
        if (hit.collider != null)
        {
            hit.collider.gameObject.GetComponent<StrongManBox>().MoveBoxInSeaController(direction, BoxTimeToMove);
        }
    }

    void DetectRestartPoint()
    {
        if (Physics2D.Raycast(transform.position, Vector3.up, 0.1f, LayerMask.GetMask("RestartPoint")))
        {
            GameManager.SaveRestartState();
        }
    }
}
