// Stand-in for the UIGradient package (JoshH.UI): a UI gradient effect that keeps its two colours.
using UnityEngine;

namespace JoshH.UI
{
    public class UIGradient : MonoBehaviour
    {
        public Color LinearColor1 { get; set; } = Color.white;
        public Color LinearColor2 { get; set; } = Color.white;
    }
}
