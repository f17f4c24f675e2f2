/*
 * Instantiates the UISpacer prefab under parent and sets the x of its RectTransform sizeDelta to
 * horizontalSize.
 */
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Models.ControlsUI
{
    public class UISpacer : GameModel
    {
        public UISpacer(Transform parent, float horizontalSize) : base(true)
        {
            View = Object.Instantiate(Resources.Load<GameObject>("UISpacer"), parent);
            var rectTransform = View.GetComponent<RectTransform>();
            rectTransform.sizeDelta = rectTransform.sizeDelta.WithX(horizontalSize);
        }
    }
}
