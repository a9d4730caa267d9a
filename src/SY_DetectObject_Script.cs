/*
 * Casts a short ray upward from this object each frame and sets isDetected when the first collider
 * hit carries the tag that matches detectType. The goal script counts these flags. At Start, a
 * square icon is shown for box targets and a circle for the others.
 */
using UnityEngine;

public class SY_DetectObject_Script : MonoBehaviour
{
    public enum DetectType
    {
        player,
        box,
        bubble
    }

    public DetectType detectType;
    /// <summary>
    /// Rewritten every frame by DetectAndResponse, so it reflects only the current frame's ray.
    /// </summary>
    public bool isDetected;
    public GameObject squareObj;
    public GameObject circleObj;

    void DisplayIconSet()
    {
        // Player and bubble targets both fall through to the circle icon.
        if (detectType == DetectType.box)
        {
            squareObj.SetActive(true);
            circleObj.SetActive(false);
        }
        else
        {
            squareObj.SetActive(false);
            circleObj.SetActive(true);
        }
    }

    private void DetectAndResponse()
    {
        // The ray is 0.1 units long and stops at the first collider on these layers, so anything
        // on them sitting closer above hides a target behind it.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 0.1f, LayerMask.GetMask("Player", "Box", "Wall", "Bubble", "Spike"));
        if (hit.collider != null)
        {
            switch (detectType)
            {
                case DetectType.player:
                    isDetected = hit.collider.CompareTag("Player");
                    break;
                case DetectType.box:
                    isDetected = hit.collider.CompareTag("Box");
                    break;
                case DetectType.bubble:
                    isDetected = hit.collider.CompareTag("Bubble");
                    break;
                default:
                    isDetected = false;
                    break;
            }
        }
        else
        {
            isDetected = false;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        DisplayIconSet();
    }

    // Update is called once per frame
    void Update()
    {
        DetectAndResponse();
    }
}
