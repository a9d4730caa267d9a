// Stand-in for DOTween's UI shortcut (DG.Tweening.DOAnchorPos): a linear tween of anchoredPosition,
// advanced by the frame loop like a coroutine of the tweened object.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Engine.StartCoroutine(target, Tween(target, endValue, duration));
        }

        private static IEnumerator Tween(RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 startValue = target.anchoredPosition;
            for (float elapsed = 0; elapsed < duration;)
            {
                yield return null;
                elapsed += Time.deltaTime;
                target.anchoredPosition = Vector2.Lerp(startValue, endValue, elapsed / duration);
            }
        }
    }
}
