/*
 * Builds a version string from three text assets, passes it to NNA.SessionStart once, and writes
 * it into every TextMeshProUGUI under the View.
 */
using System;
using System.Globalization;
using GameCore.UI;
using TMPro;
using UnityEngine;

namespace GameCore.Models
{
    public class DisplayVersion : GameModel
    {
        private TextMeshProUGUI[] textMeshesPro;
        protected override string GetViewMarkerTag() => "DisplayVersion";

        public DisplayVersion() : base(true) { }

        protected override void Init()
        {
            base.Init();

            var versionMajorMinor = TextFor("version_major_minor");
            var versionMicro      = TextFor("version_micro");
            var versionDateTime   = TextFor("version_date_time");
            // After trimming, the text must match yyyy-MM-dd exactly, or ParseExact throws
            // FormatException and Init stops.
            var versionDateTimeParsed =
                DateTime.ParseExact(versionDateTime, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var versionDate      = versionDateTimeParsed.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);

            // Major-minor and micro text are joined directly, and two spaces separate them from
            // the reformatted date.
            var fullVersion = $"v{versionMajorMinor}{versionMicro}  {versionDate}";

            NNA.SessionStart(fullVersion);

            textMeshesPro = View.GetComponentsInChildren<TextMeshProUGUI>();
            foreach (var textMeshPro in textMeshesPro)
                textMeshPro.text = fullVersion;
        }

        /// <summary>
        /// Line breaks are removed anywhere in the text, not only at the ends; a missing asset
        /// gives a null cast and .text then throws.
        /// </summary>
        private static string TextFor(string assetName) =>
            ((TextAsset) Resources.Load(assetName, typeof(TextAsset))).text
            .Replace("\n", "")
            .Replace("\r", "")
            .Trim();
    }
}
