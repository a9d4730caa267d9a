/*
 * Moves the player one grid cell per press and pushes the boxes in its way. Update turns the held
 * axis into a direction and starts MovePlayer. MovePlayer first calls MoveDetect, which sets the
 * shared canMove flag and starts any box movement. After a finished step, GameManager is called to
 * save state and refresh boxes, lights and buttons, and a restart state may be saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Feedbacks;

public class GridMove : MonoBehaviour
{
    public float TimeToMove;
    [SerializeField] Vector3 Direction;
    /// <summary>
    /// canMove starts true, and MovePlayer resets it to true after a blocked attempt so each press
    /// is checked afresh; a step with nothing ahead leaves it unchanged.
    /// </summary>
    bool isMoving, canMove = true;
    float horizontal;
    float vertical;
    List<Box> BoxesWantToMove, BoxesCanMove, BoxesFacingWall;

    public MMF_Player UpFeedback;
    public MMF_Player DownFeedback;
    public MMF_Player LeftFeedback;
    public MMF_Player RightFeedback;

    public List<Box> HiddenBoxes;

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

        // Code before a coroutine's first yield runs inside StartCoroutine, so isMoving is set in
        // this same frame and blocks a second step. Horizontal input wins over vertical.
        if (!isMoving)
        {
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
        MoveDetect(direction);

        if (canMove)
        {
            isMoving = GameManager.isPlayerMoving = true;
            float elapsedTime = 0f;
            origPos = transform.position;
            targetPos = origPos + direction;

            // Example: with TimeToMove 0.2 and 0.05 s frames, t goes 0, 0.25, 0.5, 0.75, and then
            // the loop ends, so the position is snapped to the target afterwards.
            while (elapsedTime < TimeToMove)
            {
                transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / TimeToMove));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            transform.position = targetPos;
            isMoving = GameManager.isPlayerMoving = false;

            GameManager.SaveGameState();
            DetectRestartPoint();
            GameManager.ResetAllBoxes();
            GameManager.ResetAllLight();
            GameManager.DetectAllButtons();
        }
        else
        {
            canMove = true;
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
        // The ray reaches one cell ahead, and any hit, wall or box, plays that direction's
        // feedback.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, 1, LayerMask.GetMask("Box", "Wall"));
        if (hit.collider != null)
        {
            PlayFeedback(direction);
            if (hit.collider.tag == "Wall")
            {
                canMove = false;
                return;
            }

            // HiddenBoxes are made movable and unvisited before the search from the hit box
            // begins.
            GameManager.ResetAllBoxes();
            ResetAllHiddenBoxes();
            BoxesWantToMove = hit.collider.gameObject.GetComponent<Box>().MovableBoxDFS();

            // StopBoxDetect is called on every box that DetectWall reports, before the hit box's
            // CanMove is read below.
            BoxesFacingWall = new List<Box>();
            foreach (Box box in BoxesWantToMove)
            {
                if (box.DetectWall(direction))
                {
                    BoxesFacingWall.Add(box);
                }
            }
            foreach (Box box in BoxesFacingWall)
            {
                box.StopBoxDetect(direction);
            }

            if (!hit.collider.gameObject.GetComponent<Box>().CanMove)
            {
                canMove = false;
                return;
            }
            canMove = true;

            // Visited flags from the first search are cleared so the second search can walk those
            // boxes again; only the second result is moved.
            GameManager.ResetAllVisitedBoxes(BoxesWantToMove);
            BoxesCanMove = hit.collider.gameObject.GetComponent<Box>().MovableBoxDFS();
            foreach (Box box in BoxesCanMove)
            {
                box.BoxMoveController(direction, TimeToMove);
            }
        }
    }

    void DetectRestartPoint()
    {
        // A RaycastHit2D counts as true when it hit a collider, so standing on a RestartPoint cell
        // saves a restart state.
        if (Physics2D.Raycast(transform.position, Vector3.up, 0.1f, LayerMask.GetMask("RestartPoint")))
        {
            GameManager.SaveRestartState();
        }
    }

    void ResetAllHiddenBoxes()
    {
        foreach (Box box in HiddenBoxes)
        {
            box.CanMove = true;
            box.isVisited = false;
        }
    }
}
