using UnityEngine;

namespace CookGame.Scripts._MonoBehaviours
{
    /// <summary>
    /// Marks a scene object as a model's view; the object's name is the marker's tag.
    /// </summary>
    public class ViewMarker : MonoBehaviour
    {
    }
}
