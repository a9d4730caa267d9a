// Stand-in for Unity's UI image (UnityEngine.UI.Image): only its colour, which the fades set.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
