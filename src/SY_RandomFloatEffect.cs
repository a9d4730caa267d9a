/*
 * Drifts a UI element around its starting anchored position. It eases toward a random target
 * within ±randomRange on each axis and picks a new target once it comes within 2.5 units.
 */
using UnityEngine;

public class SY_RandomFloatEffect : MonoBehaviour
{
    public RectTransform rectTrans;
    public Vector2 originalRectPos;
    Vector2 nextRandomRectPos;
    public float randomRange;

    // Start is called before the first frame update
    void Start()
    {
        originalRectPos = rectTrans.anchoredPosition;
        nextRandomRectPos = originalRectPos + new Vector2(Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange));
    }

    // Update is called once per frame
    void Update()
    {
        if (Vector2.Distance(rectTrans.anchoredPosition, nextRandomRectPos) < 2.5f)
        {
            nextRandomRectPos = originalRectPos + new Vector2(Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange));
        }
        else
        {
            // Each frame covers a deltaTime share of the remaining gap, about 1/60 at 60 fps, so
            // it slows near the target and never reaches it exactly; the 2.5 threshold triggers
            // the next pick.
            rectTrans.anchoredPosition = Vector2.Lerp(rectTrans.anchoredPosition, nextRandomRectPos, 1.0f * Time.deltaTime);
        }
    }
}
