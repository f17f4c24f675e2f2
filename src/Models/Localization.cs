/*
 * Sets I2 Localization's current language to English on Init and offers a static Process that
 * rewrites the game's custom style tags into TextMeshPro rich-text tags.
 */
using System;
using System.Collections.Generic;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Models {
    public class Localization : GameModel {
        private static Dictionary<string, string> replacements = new Dictionary<string, string>
        {
            {"<style01>", "<b><color=white>"},
            {"</style01>", "</color></b>"},
            {"<style02>", "<size=-5><color=#ffffff33>"},
            {"</style02>", "</color></size>"},
            {"<style03>", "<color=#ffffff99>"},
            {"</style03>", "</color>"},
            {"<newLine/>", "\n"}
        };

        public Localization() : base(true) {
        }

        protected override void Init() {
            base.Init();
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
        }

        public static string Process(string input) {
            // Each pair is replaced everywhere in the text, so "<style03>Hi</style03>" becomes
            // "<color=#ffffff99>Hi</color>".
            foreach (var replacement in replacements)
                input = input.Replace(replacement.Key, replacement.Value);
            return input;
        }
    }

}
