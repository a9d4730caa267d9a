/*
 * Moves the player one grid cell per input and resolves what lies ahead before moving. Update
 * starts MovePlayer only while no step is running; MovePlayer calls MoveDetect, which raycasts the
 * next cell, blocks on walls, spikes and Empty-layer cells, and starts pushes of box or bubble
 * chains while setting the shared canMove field. After a successful step the player is animated,
 * GameManager bursts bubbles, waits for all boxes to stop and saves the game state; after a
 * blocked step it waits the same time and still bursts bubbles.
 */
using BubbleSpace;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace BubbleSpace
{
    public class BubblePlayer : MonoBehaviour
    {

        /// <summary>
        /// Seconds one step takes; also passed to pushed boxes and bubbles and used for the
        /// blocked-step wait and the cooldown.
        /// </summary>
        public float TimeToMove;
        [SerializeField]Vector3 Direction;
        /// <summary>
        /// Gates Update so only one MovePlayer runs at a time.
        /// </summary>
        bool isMoving=false;
        /// <summary>
        /// Written by MoveDetect and read right after in MovePlayer; it is true whenever a step
        /// starts because the blocked branch resets it.
        /// </summary>
        bool canMove = true;
        float horizontal;
        float vertical;

        public MMF_Player UpFeedback;
        public MMF_Player DownFeedback;
        public MMF_Player LeftFeedback;
        public MMF_Player RightFeedback;
        public MMF_Player MoveUpFeedback;
        public MMF_Player MoveDownFeedback;
        public MMF_Player MoveLeftFeedback;
        public MMF_Player MoveRightFeedback;

        /// <summary>
        /// Start and end of the current step, one unit apart.
        /// </summary>
        Vector3 origPos, targetPos;

        void Start()
        {
            Direction = new Vector3(0, 0, 0);
            // Saves a restart state if the player begins on a restart point.
            DetectRestartPoint();
        }

        // Update is called once per frame
        void Update()
        {
            // Directions are tested in the order right, left, up, down, so with two pressed only
            // the first match moves; the 0.1 dead zone ignores small analogue values.
            horizontal = Input.GetAxis("Horizontal");
            vertical = Input.GetAxis("Vertical");
            // StartCoroutine runs MovePlayer up to its first yield at once, so isMoving is already
            // true before the next frame.
            if (!isMoving)
            {
                if(horizontal > 0.1f)
                {
                    StartCoroutine(MovePlayer(Vector3.right));
                    return;
                }                
                if(horizontal < -0.1f)
                {
                    StartCoroutine(MovePlayer(Vector3.left));
                    return;
                }                
                if(vertical > 0.1f)
                {
                    StartCoroutine(MovePlayer(Vector3.up));
                    return;
                }                
                if(vertical < -0.1f)
                {
                    StartCoroutine(MovePlayer(Vector3.down));
                    return;
                }
            }
        }

        IEnumerator MovePlayer(Vector3 direction)
        {
            isMoving = true;
            // Must run first: it sets canMove and already starts any pushed boxes or bubbles
            // moving over the same TimeToMove, so they travel alongside the player.
            MoveDetect(direction);
            if (canMove)
            {
                GameManager.isPlayerMoving = true;
                float elapsedTime = 0;
                origPos = transform.position;
                targetPos = origPos + direction;

                while (elapsedTime < TimeToMove)
                {
                    // The loop usually exits with a factor just below 1, so the snap after it puts
                    // the player exactly on the grid cell.
                    transform.position = Vector3.Lerp(origPos, targetPos, (elapsedTime / TimeToMove));
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                transform.position = targetPos;
                // Bubbles burst only once the player has arrived, and the state is saved only
                // after every box has finished moving, so the saved state holds settled positions.
                GameManager.ExplodeBubbles();

                // 现在检查是否还有箱子在做平滑移动
                while (GameManager.AnyBoxMoving())
                {
                    yield return null;
                }
                GameManager.SaveGameState();

                // Cooldown before the next step; with TimeToMove 0.2 it adds 0.06 s.
                yield return new WaitForSeconds(TimeToMove * 0.3f);
                isMoving = GameManager.isPlayerMoving = false;
            }
            else
            {
                // A blocked step still takes TimeToMove before input is accepted again, and
                // bubbles flagged while squeezed against a box get their chance to burst.
                yield return new WaitForSeconds(TimeToMove);
                GameManager.ExplodeBubbles();
                canMove= true;
                isMoving=false;
            }
        }
        private void PlayFeedback(Vector3 direction)
        {
            if(direction == Vector3.up)
            {
                UpFeedback.PlayFeedbacks();
                return;
            }
            if(direction== Vector3.down)
            {
                DownFeedback.PlayFeedbacks();
                return;
            }
            if(direction== Vector3.left)
            {
                LeftFeedback.PlayFeedbacks();
                return;
            }
            if(direction == Vector3.right)
            {
                RightFeedback.PlayFeedbacks();
                return;
            }
        }
        private void PlayMoveFeedback(Vector3 direction)
        {
            if (direction == Vector3.up)
            {
                MoveUpFeedback.PlayFeedbacks();
                return;
            }
            if (direction == Vector3.down)
            {
                MoveDownFeedback.PlayFeedbacks();
                return;
            }
            if (direction == Vector3.left)
            {
                MoveLeftFeedback.PlayFeedbacks();
                return;
            }
            if (direction == Vector3.right)
            {
                MoveRightFeedback.PlayFeedbacks();
                return;
            }
        }
        /// <summary>
        /// Each hit plays the bump feedback; if nothing is hit, canMove stays true and nothing is
        /// pushed.
        /// </summary>
        private void MoveDetect(Vector3 direction)
        {
            // An Empty-layer collider in the next cell blocks the step like a wall.
            if (Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Empty")))
            {
                PlayFeedback(direction);
                canMove = false;
                return;
            }
            var hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f,LayerMask.GetMask("Box","Wall","Bubble","Spike"));
            if (hit.collider != null)
            {
                if (hit.collider.tag == "Wall")
                {
                    PlayFeedback(direction);
                    canMove = false;
                    return;
                }
                else if(hit.collider.tag == "Spike")
                {
                    PlayFeedback(direction);
                    canMove = false;
                    return;
                }
                else if (hit.collider.tag == "Box")
                {
                    // An empty list from BubbleBox.MoveDetect means the push is blocked. If
                    // boxCanMove comes back true in that case, the move feedback plays as well.
                    bool boxCanMove = false;
                    var backlist = hit.collider.gameObject.GetComponent<BubbleBox>().MoveDetect(direction,ref boxCanMove);
                    if (backlist.Count == 0)
                    {
                        canMove = false;
                        PlayFeedback(direction);
                        if (boxCanMove)
                        {
                            Debug.Log(gameObject.name + "播放位移动画");
                            PlayMoveFeedback(direction);
                        }
                        return;
                    }
                    else
                    {
                        // Each box in the returned chain starts moving now, before the player's
                        // own lerp begins.
                        foreach (var box in backlist)
                        {

                            box.BoxMoveController(direction, TimeToMove);
                        }
                        canMove = true;
                        PlayFeedback(direction);
                        return;
                    }
                }
                else
                {
                    // Starts true because BubbleBubble.MoveDetect only ever lowers it; a chain
                    // ending at a spike keeps it true and moves, and the bubble landing on the
                    // spike then meets the spike check in BubbleBubble.Explosion.
                    bool bubblesCanMove = true;
                    var backlist = hit.collider.gameObject.GetComponent<BubbleBubble>().MoveDetect(direction, ref bubblesCanMove);
                    if (!bubblesCanMove)
                    {
                        // The whole chain plays squash feedback and the player plays bump and move
                        // feedback, but nothing moves.
                        foreach(var box in backlist)
                        {
                            Debug.Log(box.name + "播放位移动画");
                            box.gameObject.GetComponent<BubbleBubble>().PlayFeedback(direction);
                        }
                        Debug.Log(gameObject.name + "播放位移动画");
                        PlayFeedback(direction);
                        PlayMoveFeedback(direction);
                        canMove = bubblesCanMove;
                        return;
                    }
                    else
                    {
                        PlayFeedback(direction);
                        canMove = true;
                        foreach (var box in backlist)
                        {
                            box.BoxMoveController(direction, TimeToMove);
                        }
                    }

                    
                }
            }


        }
        private void DetectRestartPoint()
        {
            // Probes the player's own cell for a RestartPoint collider; called only from Start.
            if (Physics2D.Raycast(transform.position, Vector3.up, 0.1f, LayerMask.GetMask("RestartPoint")))
            {
                GameManager.SaveRestartState();
                return;
            }
        }
    }
}
