/*
 * Marks one floor position with a set of pulsing raw images. Init publishes the static instance
 * and hides the images. EnableAt moves the view and starts a looping color tween on each image.
 * Disable hides the images again and stops their tweens.
 */
using GameCore.Extensions;
using GameCore.Models;
using CookGame.Scripts.Misc;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI
{
    public class FloorIndicator : GameModel
    {
        public static FloorIndicator Instance;

        private RawImage[] actualIndicators;

        protected override void Init()
        {
            base.Init();
            Instance = this;
            actualIndicators = View.GetComponentsInChildren<RawImage>();
            EnableIndicators(false);
        }

        private void EnableIndicators(bool enabled)
        {
            actualIndicators.Each((x) => x.enabled = enabled);
        }

        public void EnableAt(float xPos, float yPos)
        {
            View.transform.MoveTo(xPos, yPos);
            EnableIndicators(true);
            actualIndicators.Each((x) =>
            {
                x.color = Settings.FloorIndicatorMinColor;
                // Killing any running tween first keeps repeated EnableAt calls from stacking
                // several pulses on the same image.
                x.DOKill();
                // A loop count of -1 repeats forever, and Yoyo swings the color from the minimum
                // to the maximum and back again.
                x.DOColor(Settings.FloorIndicatorMaxColor, Settings.FloorIndicatorDuration).SetLoops(-1, LoopType.Yoyo).SetEase(Settings.FloorIndicatorEase);
            });
        }

        public void Disable()
        {
            EnableIndicators(false);
            // The tweens loop forever, so they must be killed here or they keep running on the
            // hidden images.
            actualIndicators.Each((x) => x.DOKill());
        }

        protected override string GetViewMarkerTag()
        {
            return "FloorIndicator";
        }
    }
}
