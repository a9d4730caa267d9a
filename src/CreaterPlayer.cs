/*
 * Moves the player one grid cell per input on a 2D grid, probing nearby cells with short Physics2D
 * raycasts to decide whether to walk, push a group of boxes, or shift a box floating in the sea.
 * Update starts the MovePlayer coroutine, which calls MoveDetectOnBoxInSea when the player stands
 * on a sea box and MoveDetect otherwise. Both may hand off to BoxMoveDetect, and all of them
 * report their verdict through the shared canMove flag. After a completed step the coroutine saves
 * a GameManager snapshot, checks for a restart point and lets each pushed box re-check whether it
 * is in the sea.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.Feedbacks;

public class CreaterPlayer : MonoBehaviour
{
    /// <summary>
    /// Seconds each step's slide takes; boxes pushed during that step are given the same duration.
    /// </summary>
    public float TimeToMove;

    [SerializeField] private Vector3 Direction;

    /// <summary>
    /// True from the start of a MovePlayer coroutine until it ends, so Update starts at most one
    /// step at a time.
    /// </summary>
    private bool isMoving = false;
    private float horizontal;
    private float vertical;
    /// <summary>
    /// Verdict of the detection methods for the current step. It is true whenever a step begins,
    /// because the blocked path restores it after its pause, so a detection branch that leaves it
    /// untouched lets the player move.
    /// </summary>
    private bool canMove = true;

    /// <summary>
    /// Box group found from the box directly ahead; BoxMoveDetect also shares this same list as
    /// IsInSeaDetectBoxes.
    /// </summary>
    private List<CreaterBox> BoxesWantToMove;
    private List<CreaterBox> BoxesCanMove;
    private List<CreaterBox> BoxesFacingWall;
    /// <summary>
    /// Boxes whose IsBoxInSea runs after a completed step. Each detection pass first replaces it
    /// with an empty list and only BoxMoveDetect fills it, so it holds just the boxes pushed in
    /// this step.
    /// </summary>
    private List<CreaterBox> IsInSeaDetectBoxes;

    /// <summary>
    /// One of these plays per blocked or pushing step, chosen by direction in PlayFeedback.
    /// </summary>
    public MMF_Player UpFeedback;
    public MMF_Player DownFeedback;
    public MMF_Player LeftFeedback;
    public MMF_Player RightFeedback;

    Vector3 origPos;
    Vector3 targetPos;

    void Start()
    {
        Direction = new Vector3(0,0,0);

        DetectRestartPoint();
    }

    void Update()
    {
        horizontal = Input.GetAxis("Horizontal");
        vertical = Input.GetAxis("Vertical");

        // StartCoroutine runs MovePlayer up to its first yield at once, so isMoving is already
        // true on the next frame and a held key cannot start overlapping steps. Horizontal input
        // wins over vertical, and axis values within ±0.1 are ignored.
        if (!isMoving)
        {
            // Horizontal movement
            if (horizontal > 0.1f)
            {
                StartCoroutine(MovePlayer(Vector3.right));
            }
            else if (horizontal < -0.1f)
            {
                StartCoroutine(MovePlayer(Vector3.left));
            }
            // Vertical movement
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
        isMoving = true;

        // A 0.1-unit ray from the player's own position finds a sea box at or just beside that
        // point, which on a one-unit grid is the player's own cell.
        if(Physics2D.Raycast(transform.position, direction, 0.1f, LayerMask.GetMask("BoxInSea")))
        {
            MoveDetectOnBoxInSea(direction);
        }
        else
        {
            MoveDetect(direction);
        }

        if (canMove)
        {
            GameManager.isPlayerMoving = true;
            float elapsedTime = 0;

            origPos = transform.position;
            targetPos = origPos + direction;

            // Linear slide from origPos to targetPos; the assignment after the loop snaps to the
            // exact cell, since the last frame's fraction stays below 1.
            while (elapsedTime < TimeToMove)
            {
                transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / TimeToMove));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            transform.position = targetPos;
            isMoving = GameManager.isPlayerMoving = false;

            // Pushed after the snap, so the snapshot holds the player exactly on the new cell.
            GameManager.SaveGameState();

            // Checked after the save, so a restart state taken here matches the newest undo entry.
            DetectRestartPoint();

            // Clears CanMove and isVisited on every box before each pushed box re-checks its sea
            // state.
            GameManager.ResetAllCreaterBoxes();
            foreach (CreaterBox box in IsInSeaDetectBoxes)
            {
                box.IsBoxInSea();
            }

        }
        else
        {
            // Blocked step: the player stays in place and the 0.12 s pause keeps a held key from
            // retrying every frame.
            yield return new WaitForSeconds(0.12f);
            canMove = true;
            isMoving = false;
        }
    }

    /// <summary>
    /// Plays the feedback matching one of the four unit directions; any other vector plays nothing.
    /// </summary>
    private void PlayFeedback(Vector3 direction)
    {
        if(direction == Vector3.up)
        {
            UpFeedback.PlayFeedbacks();
        }
        else if(direction == Vector3.down)
        {
            DownFeedback.PlayFeedbacks();
        }
        else if(direction == Vector3.left)
        {
            LeftFeedback.PlayFeedbacks();
        }
        else if (direction == Vector3.right)
        {
            RightFeedback.PlayFeedbacks();
        }
    }

    /// <summary>
    /// Decides a step that starts on a sea box by what the next cell holds. A wall ahead, or a
    /// plain box ahead with no sea box under it, sends the sea box underfoot the opposite way and
    /// blocks the player. Open sea with no box lets the player on only when a sea box floats there,
    /// and nothing on the three layers ahead allows the step.
    /// </summary>
    void MoveDetectOnBoxInSea(Vector3 direction)
    {
        IsInSeaDetectBoxes = new List<CreaterBox>();

        var DetectBoxInSea = Physics2D.Raycast(transform.position, direction, 0.1f, LayerMask.GetMask("BoxInSea"));
        // Only the first hit among Wall, Sea and Underground is returned, so its tag chooses the
        // branch.
        var secondDetect = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Wall", "Sea", "Underground"));

        if (secondDetect.collider != null)
        {
            if (secondDetect.collider.tag == "Wall")
            {
                DetectBoxInSea.collider.gameObject.GetComponent<CreaterBox>().MoveBoxInSeaController(-direction, TimeToMove);
                PlayFeedback(direction);
                canMove = false;
            }
            else if (secondDetect.collider.tag == "Sea")
            {
                var thirdDetect = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));
                if (thirdDetect.collider != null)
                {
                    var fourthDetect = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("BoxInSea"));
                    // A plain box and a sea box share the next cell. The pushed group counts as
                    // blocked if any member has Underground at its own cell or a Wall one cell
                    // beyond it in the push direction.
                    if (fourthDetect.collider != null)
                    {
                        GameManager.ResetAllCreaterBoxes();
                        List<CreaterBox> boxesWantToMove = thirdDetect.collider.gameObject.GetComponent<CreaterBox>().MovableBoxDFS();
                        bool blockBySea = false;
                        foreach(var box in boxesWantToMove)
                        {
                            if(Physics2D.Raycast(box.transform.position, direction, 0.1f, LayerMask.GetMask("Underground")) || Physics2D.Raycast(box.transform.position + direction, direction, 0.1f, LayerMask.GetMask("Wall")))
                            {
                                blockBySea = true;
                            }
                        }

                        if (blockBySea)
                        {
                            // When blocked, the sea boxes reachable from the one underfoot are
                            // tried in the opposite direction; an empty list means none can go,
                            // and the push is attempted instead.
                            List<CreaterBox> boxesInSeaWantToMove = DetectBoxInSea.collider.gameObject.GetComponent<CreaterBox>().MoveInSeaDetect(-direction);
                            if (boxesInSeaWantToMove.Count > 0)
                            {
                                foreach(var box in boxesInSeaWantToMove)
                                {
                                    box.BoxMoveController(-direction, TimeToMove);
                                }
                                PlayFeedback(direction);
                                canMove = false;
                            }
                            else
                            {
                                BoxMoveDetect(direction);
                            }
                        }
                        else
                        {
                            BoxMoveDetect(direction);
                        }

                            
                    }
                    else
                    {
                        DetectBoxInSea.collider.gameObject.GetComponent<CreaterBox>().MoveBoxInSeaController(-direction, TimeToMove);
                        PlayFeedback(direction);
                        canMove = false;
                    }
                }
                else
                {
                    // Sea ahead with no box on it: the player can only step onto a floating sea
                    // box.
                    if (Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("BoxInSea")))
                    {
                        canMove = true;
                    }
                    else
                    {
                        PlayFeedback(direction);
                        canMove = false;
                    }
                }
            }
            else
            {
                // Any other hit: with a plain box ahead, the sea box underfoot is tried backwards
                // first, and the plain box is pushed only if that sea box's isBoxMoving stays
                // false. BoxMoveDetect then finds the same box, so it always sets canMove.
                if(Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box")).collider != null)
                {
                    GameManager.ResetAllCreaterBoxes();
                    DetectBoxInSea.collider.gameObject.GetComponent<CreaterBox>().MoveBoxInSeaController(-direction, TimeToMove);

                    if (DetectBoxInSea.collider.gameObject.GetComponent<CreaterBox>().isBoxMoving)
                    {
                        PlayFeedback(direction);
                        canMove = false;
                    }
                    else
                    {
                        BoxMoveDetect(direction);
                    }
                }
                else
                {
                    canMove = true;
                }
            }
            
        }
        else
        {
            canMove = true;
        }
    }

    /// <summary>
    /// Decides a step from solid ground. A wall blocks, and sea ahead needs a floating sea box to
    /// step on. A clear next cell, or sea holding a sea box, leads into BoxMoveDetect for any plain
    /// box there.
    /// </summary>
    void MoveDetect(Vector3 direction)
    {
        IsInSeaDetectBoxes = new List<CreaterBox>();

        RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Wall", "Sea"));
        
        if (hit.collider != null)
        {
            if(hit.collider.tag == "Wall")
            {
                PlayFeedback(direction);
                canMove = false;
            }
            else if(hit.collider.tag == "Sea")
            {
                RaycastHit2D secondDetect = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));

                if (secondDetect.collider != null)
                {
                    GameManager.ResetAllCreaterBoxes();
                    BoxesWantToMove = secondDetect.collider.gameObject.GetComponent<CreaterBox>().MovableBoxDFS();
                    // Only the first group member found over a sea box matters. That sea box is
                    // sent forward, and if it starts moving the player stays and the snapshot is
                    // saved here, because MovePlayer saves only after a completed step.
                    foreach( var b in BoxesWantToMove)
                    {
                        RaycastHit2D thirdDetect = Physics2D.Raycast(b.transform.position, direction, 0.1f, LayerMask.GetMask("BoxInSea"));
                        if (thirdDetect.collider != null)
                        {
                            thirdDetect.collider.gameObject.GetComponent<CreaterBox>().MoveBoxInSeaController(direction, TimeToMove);

                            if (thirdDetect.collider.gameObject.GetComponent<CreaterBox>().isBoxMoving)
                            {
                                GameManager.SaveGameState();
                                PlayFeedback(direction);
                                canMove = false;
                            }
                            else
                            {
                                canMove = true;
                            }

                            break;
                        }
                    }
                    // If no sea box moved, the player still needs a sea box ahead to stand on.
                    if (canMove)
                    {
                        if (Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("BoxInSea")))
                        {
                            canMove = true;
                        }
                        else
                        {
                            PlayFeedback(direction);
                            canMove = false;
                        }
                    }
                }
                else
                {
                    if(Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("BoxInSea")))
                    {
                        canMove = true;
                    }
                    else
                    {
                        PlayFeedback(direction);
                        canMove = false;
                    }
                }
            }
        }
        else
        {
            canMove = true;
        }

        if (canMove)
        {
            BoxMoveDetect(direction);
        }
    }


    /// <summary>
    /// Pushes the plain box directly ahead together with its group. Feedback plays as soon as a box
    /// is found, even if the push then fails; with no box ahead, canMove keeps its value.
    /// </summary>
    void BoxMoveDetect(Vector3 direction)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box"));

        if (hit.collider != null)
        {
            PlayFeedback(direction);

            GameManager.ResetAllCreaterBoxes();
            BoxesWantToMove = hit.collider.gameObject.GetComponent<CreaterBox>().MovableBoxDFS();
            IsInSeaDetectBoxes = BoxesWantToMove;

            BoxesFacingWall = new List<CreaterBox>();
            // Members facing a wall are collected first and stopped in a second pass; whether the
            // push goes ahead is then read from the hit box's CanMove.
            foreach (var b in BoxesWantToMove)
            {
                if (b.DetectWall(direction))
                {
                    BoxesFacingWall.Add(b);
                }
            }
            foreach(var b in BoxesFacingWall)
            {
                b.StopBoxDetect(direction);
            }

            if(!hit.collider.gameObject.GetComponent<CreaterBox>().CanMove)
            {
                canMove = false;
            }
            else
            {
                canMove = true;

                // isVisited is cleared on the group so MovableBoxDFS can search it again; its
                // second result holds the boxes that are moved.
                GameManager.ResetAllVisitedCreaterBoxes(BoxesWantToMove);
                BoxesCanMove = hit.collider.gameObject.GetComponent<CreaterBox>().MovableBoxDFS(); 

                // Sea boxes carried along are appended to the same list, so they get the same
                // BoxMoveController call.
                BoxesCanMove.AddRange(DetectMovableBoxesInSea(BoxesCanMove, direction));

                foreach (var b in BoxesCanMove)
                {
                    b.BoxMoveController(direction, TimeToMove);
                }
            }
        }
    }

    /// <summary>
    /// Collects sea boxes carried along by the pushed boxes. MovableBoxInSeaDFS first runs from the
    /// sea box under the player, if any; each pushed box is then probed at its own position, and a
    /// sea box there not yet marked isVisited adds whatever its MoveInSeaDetect returns.
    /// </summary>
    List<CreaterBox> DetectMovableBoxesInSea(List<CreaterBox> boxesWantToMove, Vector3 direction)
    {
        var hit = Physics2D.Raycast(transform.position, direction, 0.1f, LayerMask.GetMask("BoxInSea"));
        if (hit.collider != null)
        {
            hit.collider.gameObject.GetComponent<CreaterBox>().MovableBoxInSeaDFS();
        }

        List < CreaterBox > boxesCanMoveInSea = new List<CreaterBox>();
        foreach (var b in boxesWantToMove)
        {
            // Vector2.up only gives the ray a direction; with length 0.1 from the box's position
            // it finds a sea box sharing that cell, whatever the push direction.
            var hitInSea = Physics2D.Raycast(b.transform.position, Vector2.up, 0.1f, LayerMask.GetMask("BoxInSea"));
            if (hitInSea.collider != null && !hitInSea.collider.gameObject.GetComponent<CreaterBox>().isVisited)
            {
                boxesCanMoveInSea.AddRange(hitInSea.collider.gameObject.GetComponent<CreaterBox>().MoveInSeaDetect(direction));
            }
        }
        return boxesCanMoveInSea;
    }

    /// <summary>
    /// Stores a restart snapshot when the player's cell holds a RestartPoint collider. Start may
    /// call it because Unity runs every Awake in the loaded scene, including GameManager's scene
    /// search, before any Start.
    /// </summary>
    void DetectRestartPoint()
    {
        if (Physics2D.Raycast(transform.position, Vector3.up, 0.1f, LayerMask.GetMask("RestartPoint")))
        {
            GameManager.SaveRestartState();
        }
    }
}
