/*
 * Gathers every Image under the floor grid view and starts the grid inactive. It recolors all the
 * cells in one call.
 */
using GameCore.Extensions;
using GameCore.Models;
using CookGame.Scripts.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI
{
    public class FloorGrid : GameModel
    {
        private Image[] images;

        protected override string GetViewMarkerTag()
        {
            return "FloorGrid";
        }

        protected override void Init()
        {
            base.Init();

            images = View.GetComponentsInChildren<Image>();
            Active = false;
        }

        public void SetColor(Color color)
        {
            images.Each((x) =>
            {
                // Each cell's current alpha is passed along with the new color, so the cell's own
                // transparency is carried into the recolor.
                x.color = color.WithAlpha(x.color.a);
            });
        }
    }
}
