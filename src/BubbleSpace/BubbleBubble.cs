/*
 * Implements a pushable bubble on a one-unit grid that reports how a push chain resolves and
 * bursts when something overlaps it. MoveDetect is called by the pusher and recurses forward
 * through adjacent bubbles, returning the chain and lowering the shared canMove flag when the
 * front meets a wall, the player or a box. Explosion pushes neighbouring boxes and bursts
 * neighbouring bubbles 0.2 s later, whose own Explosion calls spread the chain further; each burst
 * bubble deactivates itself about 0.24 s after bursting.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleSpace
{
    public class BubbleBubble : BubbleBoxBase
    {
        /// <summary>
        /// Duration handed to BubbleBox.AddForce when a burst pushes an adjacent box.
        /// </summary>
        public float ExplosionTimeToMove;
        /// <summary>
        /// Set once this bubble has burst, so a neighbour's delayed burst skips it.
        /// </summary>
        public bool IsExploded=false;
        /// <summary>
        /// True from the burst until the deactivation at the end of DelaySetActive.
        /// </summary>
        public bool IsExploding=false;
        /// <summary>
        /// Forces a burst even with no box or spike under the bubble; set when it is squeezed
        /// against a box or reached by a neighbour's burst.
        /// </summary>
        public bool IsExplosion = false;

        public MMF_Player UpFeedback;
        public MMF_Player DownFeedback;
        public MMF_Player LeftFeedback;
        public MMF_Player RightFeedback;

        public GameObject sprite;
        public AudioClip[] Sounds;
        public Animator anim;
        /// <summary>
        /// Probes the next cell and returns this bubble followed by every bubble behind it in the
        /// push direction; canMove is passed by reference down the recursion, so whatever the front
        /// bubble sets is what the pusher sees.
        /// </summary>
        public override List<BubbleBoxBase> MoveDetect(Vector3 curDirection, ref bool canMove)
        {
            List<BubbleBoxBase> front=new List<BubbleBoxBase>();
            var hit = Physics2D.Raycast(transform.position + curDirection, curDirection, 0.1f, LayerMask.GetMask("Box", "Wall", "Bubble", "Spike","Player"));
            if (hit.collider != null)
            {
                // A wall or the player ahead blocks the whole chain, and this bubble plays a
                // squash animation chosen by axis instead of moving.
                if (hit.collider.tag == "Wall"||hit.collider.tag=="Player")
                {

                    canMove = false;
                    front.Add(this);
                    Debug.Log(gameObject.name + "播放假挤压动画");
                    if(curDirection==Vector3.up|| curDirection == Vector3.down)
                    {
                        anim.SetBool("isVerticalPush", true);
                        anim.SetBool("isHorizontalPush", false);
                        anim.SetTrigger("IsPushed");
                    }
                    else
                    {
                        anim.SetBool("isVerticalPush", false);
                        anim.SetBool("isHorizontalPush", true);
                        anim.SetTrigger("IsPushed");
                    }
                    
                    return front;
                }
                else if (hit.collider.tag == "Spike")
                {
                    front.Add(this);
                    return front;
                }
                else if (hit.collider.tag == "Box")
                {

                    canMove = false;
                    front.Add(this);
                    IsExplosion = true;
                    Debug.Log(gameObject.name + "播放假挤压动画");
                    return front;
                }
                else
                    {
                    // Any other hit is treated as a bubble; this bubble is prepended to the chain
                    // that bubble returns.
                    var back = hit.collider.gameObject.GetComponent<BubbleBubble>().MoveDetect(curDirection, ref canMove);
                    if (back.Count == 0)
                    {
                        return back;
                    }
                    else
                    {
                        front.Add(this);
                        front.AddRange(back);
                        return front;
                    }
                }
            }
            else
            {
                front.Add(this);
                return front;
            }
        }
        public void PlayFeedback(Vector3 direction)
        {
            if(direction ==Vector3.up)
            {
                UpFeedback.PlayFeedbacks();
                return;
            }
            if(direction ==Vector3.down)
            {
                DownFeedback.PlayFeedbacks();
                return;
            }
            if(direction == Vector3.left)
            {
                LeftFeedback.PlayFeedbacks();
                return;
            }
            if(direction ==Vector3.right)
            {
                RightFeedback.PlayFeedbacks();
            }
        }

        private Vector3[] explosionDirections = { Vector3.up, Vector3.right, Vector3.down, Vector3.left};
        /// <summary>
        /// Example: bubble A bursts at 0 s and neighbour B at 0.2 s; B's ray still finds A, which
        /// stays active until 0.24 s, but A's IsExploded makes that delayed burst a no-op.
        /// </summary>
        public void Explosion()
        {
            if(Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Box", "Spike")) || IsExplosion)
            {
                IsExploding = true;
                IsExploded = true;
                RaycastHit2D hit;
                foreach (Vector3 direction in explosionDirections)
                {
                    hit = Physics2D.Raycast(transform.position + direction, direction, 0.1f, LayerMask.GetMask("Box", "Bubble"));
                    if (hit.collider != null)
                    {
                        if (hit.collider.tag == "Box")
                        {
                            hit.collider.gameObject.GetComponent<BubbleBox>().AddForce(direction, ExplosionTimeToMove);
                            // DelayExplosionBox raises isForceMoving at once. A second bubble
                            // bursting beside the same box within 0.2 s therefore only calls
                            // AddForce and does not start a second move.
                            if (!hit.collider.gameObject.GetComponent<BubbleBox>().isForceMoving)
                            {
                                StartCoroutine(DelayExplosionBox(hit.collider.gameObject.GetComponent<BubbleBox>()));
                            }

                        }
                        else
                        {
                            StartCoroutine(DelayExplosionBubble(hit.collider.gameObject.GetComponent<BubbleBubble>()));
                        }
                    }
                }
                StartCoroutine(DelaySetActive());
            }
        }

        /// <summary>
        /// isForceMoving stays true through the 0.2 s wait and the move call.
        /// </summary>
        IEnumerator DelayExplosionBox(BubbleBox box)
        {
            box.isForceMoving = true;
            yield return new WaitForSeconds(0.2f);
            box.BoxMoveByForce();
            box.isForceMoving = false;
        }
        IEnumerator DelayExplosionBubble(BubbleBubble bubble)
        {
            yield return new WaitForSeconds(0.2f);
            // Setting IsExplosion first lets the neighbour pass Explosion's check even with
            // nothing under it.
            bubble.IsExplosion = true;
            if (!bubble.IsExploded)
            {
                bubble.Explosion();
            }
        }
        
        /// <summary>
        /// The 0.24 s total outlasts the 0.2 s delays started in Explosion; Unity stops a
        /// GameObject's coroutines when it is deactivated, so a shorter wait would cancel those
        /// pending pushes and bursts.
        /// </summary>
        IEnumerator DelaySetActive()
        {
            PlaySounds();
            yield return new WaitForSeconds(0.1f);
            anim.SetTrigger("IsExploede");
            yield return new WaitForSeconds(0.1f);
            yield return new WaitForSeconds(0.04f);
            IsExploding = false;
            gameObject.SetActive(false);
        }
        private void PlaySounds()
        {
            // Int Random.Range excludes the upper bound, so any index is valid provided Sounds
            // holds at least one clip.
            int index = Random.Range(0, Sounds.Length);
            var audio=GetComponent<AudioSource>();
            audio.clip = Sounds[index];
            audio.Play();
            Debug.Log("playsound");
        }
    }

}
