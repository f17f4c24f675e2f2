/*
 * Draws one histogram panel as a GameModel: a row of bar images, value labels along the axis and a
 * no-data message. UpdateWithValues finds the child UI once, then switches between the no-data
 * message and the bars. It highlights the bucket holding the player's result, tweens each bar to a
 * height scaled to the largest bucket, and spreads labels evenly from Min to Max. Reset shows the
 * empty state.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JoshH.UI;
using GameCore.Models;
using GameCore.Control;
using GameCore.UI;

namespace GameCore.Phases
{
    public class Histogram : GameModel
    {
        private Image[] images;
        private TextMeshProUGUI[] labels;
        private TextMeshProUGUI noDataLabel;

        /// <summary>
        /// Offsets are measured down from the top anchor, so a full bar sits 10 units below the top
        /// and an empty bar 288 below.
        /// </summary>
        private const float MaxTop = 10f; // What the max bar number should be from the bottom
        private const float MinTop = 288f; // What the min bar number should be from the bottom

        public Histogram(GameObject view) : base(true)
        {
            View = view;
        }

        private void EnsureImagesAndLabels()
        {
            // Calculating once at awake to allow editing at runtime
            if (images == null || labels == null)
            {
                // Only leaf Images count as bars, so frames or backgrounds with children are
                // skipped; bar index follows hierarchy order.
                images = View.GetComponentsInChildren<Image>(true).Where(x => x.transform.childCount == 0).ToArray();
                // The title and no-data texts are left out, so only the axis labels are given
                // numbers.
                labels = View.GetComponentsInChildren<TextMeshProUGUI>(true).Where(x => x.name != "HistogramTitle" && x.name != "HistogramNoData").ToArray();
                noDataLabel = View.GetComponentsInChildren<TextMeshProUGUI>(true).First(x => x.name == "HistogramNoData");
            }
        }
        
        public void Reset()
        {
            UpdateWithValues(null);
        }

        public void UpdateWithValues(HistogramValues values)
        {
            // A null values argument is the empty state: bars and labels are hidden and only the
            // no-data label is shown.
            EnsureImagesAndLabels();

            // Update nodata text
            images.Each(x => x.gameObject.SetActive(values != null));
            labels.Each(x => x.gameObject.SetActive(values != null));
            noDataLabel.gameObject.SetActive(values == null);
            
            if (values == null) return;
            noDataLabel.gameObject.SetActive(false);
            
            // Get index of current bucket
            var currentBucket = Mathf.Clamp(Mathf.CeilToInt((float) HistogramValues.BucketCount * (values.Current - values.Min) / (values.Max - values.Min)) - 1, 0,
                HistogramValues.BucketCount - 1);
            // Bucket example with Min 100, Max 200, Current 150: ceil(16*50/100)-1 = 7. Current at
            // Min gives -1, which is clamped to 0. A floor of 1 keeps the height ratio finite when
            // all counts are 0.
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
            // The bar is snapped to empty before the tween, so each update grows up from the
            // bottom.
            image.rectTransform.offsetMax = new Vector2(image.rectTransform.offsetMax.x, -MinTop);
            // The current bucket has its gradient switched off, which sets it apart from the other
            // bars.
            image.GetComponent<UIGradient>().enabled = !currentBucket;
            // Height ratio is count/maxBucket: with a largest bucket of 8, a count of 4 tweens the
            // top to -Lerp(288, 10, 0.5) = -149.
            DOTween.To(() => image.rectTransform.offsetMax,
                    v2 => image.rectTransform.offsetMax = v2,
                    new Vector2(image.rectTransform.offsetMax.x, -Mathf.Lerp(MinTop, MaxTop, valuesBucketCounts[i] / maxBucket)),
                    Settings.HistogramAnimateDuration)
                .SetEase(Settings.HistogramAnimateEase);
        }
    }
}
