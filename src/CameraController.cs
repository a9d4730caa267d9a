/*
 * Raises this virtual camera's priority while the player overlaps its box collider's area and
 * lowers it once the player leaves. Each physics step checks both changes, and isManIn selects
 * which check can act.
 */
using Cinemachine;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private CinemachineVirtualCamera virtualCamera;
    private BoxCollider2D boxCollider;
    bool isManIn;
    void Start()
    {
        virtualCamera = GetComponent<CinemachineVirtualCamera>();
        boxCollider = GetComponent<BoxCollider2D>();
    }

    void FixedUpdate()
    {
        IsManIn();
        IsManOut();
    }

    void IsManIn()
    {
        if (!isManIn)
        {
            // A box cast over zero distance only tests overlap with the collider-sized box at the
            // current position.
            RaycastHit2D hit = Physics2D.BoxCast(transform.position, boxCollider.size, 0, Vector2.up, 0, LayerMask.GetMask("Player"));
            if (hit.collider != null)
            {
                virtualCamera.Priority = 100;
                isManIn = true;
            }
        }
    }
    void IsManOut()
    {
        if (isManIn)
        {
            RaycastHit2D hit = Physics2D.BoxCast(transform.position, boxCollider.size, 0, Vector2.up, 0, LayerMask.GetMask("Player"));
            if (hit.collider == null)
            {
                virtualCamera.Priority = 1;
                isManIn = false;
            }
        }
    }
}
