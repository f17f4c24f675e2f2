using UnityEngine;

namespace GameCore.Core
{
    /// <summary>
    /// Marks the colliders around the grid; a bot touching one is out of bounds.
    /// </summary>
    public class PlayAreaBounds : MonoBehaviour
    {
    }
}
