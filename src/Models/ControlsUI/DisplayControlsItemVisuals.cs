/*
 * Plain data for one look of a control tile: icon, rotation, scale and tooltip.
 */
namespace GameCore.Models.ControlsUI
{
    public class DisplayControlsItemVisuals
    {
        public string Icon;
        public int Angle;
        public float IconScale = 1;
        public string TooltipTitle;
        public string TooltipText;
    }
}
