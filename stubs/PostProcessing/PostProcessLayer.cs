// Stand-in for Unity's post-processing stack (UnityEngine.Rendering.PostProcessing): a camera layer that keeps its antialiasing mode.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }

        public Antialiasing antialiasingMode;
    }
}
