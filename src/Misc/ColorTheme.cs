using UnityEngine;

namespace CookGame.Scripts.Misc
{
    /// <summary>
    /// Colours and level thumbnail of one region.
    /// </summary>
    public class ColorTheme : ScriptableObject
    {
        public Color MainColor1;
        public Color MainColor2;
        public Color AccentColor1;
        public Color AccentColor2;
        public Color BackgroundColor1;
        public Color BackgroundColor2;
        public Color HintColor;
        public Texture LevelThumbnail;
    }
}
