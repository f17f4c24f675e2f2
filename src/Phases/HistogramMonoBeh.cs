/*
 * Draws a histogram like Histogram, but as a MonoBehaviour on the histogram object itself, with
 * plain colours from Settings. It finds leaf bar images and all text labels below it once, picks
 * the bucket holding the current value and tweens each bar to a height scaled to the largest
 * bucket. Null values change nothing, so Reset leaves the bars as they were.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using DG.Tweening;
using DefaultNamespace;
using GameCore.Models;
using GameCore.Sound;
using GameCore.UI;
using GameCore.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Phases
{
    public class HistogramMonoBeh : MonoBehaviour
    {
        private Image[] images;
        private TextMeshProUGUI[] labels;

        /// <summary>
        /// The negative value means a full bar's top goes 74.35 units above the top anchor, past
        /// the parent's top edge.
        /// </summary>
        private const float MaxTop = -74.35f; // What the max bar number should be from the bottom
        private const float MinTop = 170f; // What the min bar number should be from the bottom
        
        private Settings Settings
        {
            get { return Settings.Instance; }
        }

        private void EnsureImagesAndLabels()
        {
            // Calculating once at awake to allow editing at runtime
            if (images == null || labels == null)
            {
                images = GetComponentsInChildren<Image>(true).Where(x => x.transform.childCount == 0).ToArray();
                // Every TextMeshProUGUI child is treated as an axis label, so any added text would
                // also get a number.
                labels = GetComponentsInChildren<TextMeshProUGUI>(true);
            }
        }
        
        public void Reset()
        {
            UpdateWithValues(null);
        }

        public void UpdateWithValues(HistogramValues values)
        {
            // Returns before any UI lookup, so null input neither hides nor clears anything.
            if (values == null) return;

            EnsureImagesAndLabels();

            // Get index of current bucket
            var currentBucket = Mathf.Clamp(Mathf.CeilToInt((float) HistogramValues.BucketCount * (values.Current - values.Min) / (values.Max - values.Min)) - 1, 0,
                HistogramValues.BucketCount - 1);
            // Same bucket rule as Histogram: with 16 buckets, Current equal to Max maps to bucket
            // 15, and values outside the range are clamped.
            var maxBucket = Mathf.Max(values.BucketCounts.Max(), 1f);
            
            // Update cute little bars
            images.EachWithIndex((image, i) => UpdateHistogramBarTweened(image, i, maxBucket,
                i == currentBucket, values.BucketCounts));
            
            // Update labels to show the min/max
            labels.EachWithIndex((t, i) => t.text =
                Mathf.RoundToInt(Mathf.Lerp(values.Min, values.Max, i / (labels.Length - 1f))).ToString());
        }

        private void UpdateHistogramBarTweened(Image image, int i, float maxBucket, bool currentBucket,
            int[] valuesBucketCounts)
        {
            image.rectTransform.offsetMax = new Vector2(image.rectTransform.offsetMax.x, -MinTop);
            // Colour marks the current bucket here, where Histogram turns off a gradient.
            image.color = currentBucket ? Settings.HistogramCurrent : Settings.HistogramOther;
            DOTween.To(() => image.rectTransform.offsetMax,
                    v2 => image.rectTransform.offsetMax = v2,
                    new Vector2(image.rectTransform.offsetMax.x, -Mathf.Lerp(MinTop, MaxTop, valuesBucketCounts[i] / maxBucket)),
                    Settings.HistogramAnimateDuration)
                .SetEase(Settings.HistogramAnimateEase);
        }
    }
}
