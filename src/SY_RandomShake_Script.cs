using DG.Tweening;
using UnityEngine;

public class SY_RandomShake_Script : MonoBehaviour
{
    public Vector2 originalPose;
    private Vector2 outcomePos;
    public RectTransform uiElement;
    private Vector2 randomPos;
    public float randomRange;

    /// <summary>
    /// Picks one random offset t in [0, randomRange) and adds it to both axes, so the element only
    /// moves along the diagonal, e.g. t = 3 gives originalPose + (3, 3).
    /// </summary>
    public void Swing()

    {
        float t = UnityEngine.Random.Range(0, randomRange);
        randomPos = new Vector2(t, t);
        outcomePos = originalPose + randomPos;
        uiElement.DOAnchorPos(outcomePos, 0.5f);
    }

    // Start is called before the first frame update
    void Start()
    {
        originalPose = uiElement.anchoredPosition;
    }

    // Update is called once per frame
    void Update()
    {
        Swing();
    }
}
