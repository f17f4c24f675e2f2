// Stand-in for UnityEngine's Canvas and CanvasGroup: UI containers that draw nothing; CanvasGroup keeps its alpha.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
