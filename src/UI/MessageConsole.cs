/*
 * Shows one colored message at a time on a console panel, whose background image is visible only
 * while text is shown. Each Log call replaces the current text and schedules a removal after its
 * duration. That removal clears the panel only if the same text is still showing, so an older
 * timer does not cut a newer message short. Instance is taken by the first console that is
 * initialized.
 */
using GameCore.Models;
using CookGame.Scripts.Misc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.UI
{
    public class MessageConsole : GameModel
    {
        public static MessageConsole Instance { get; private set; }

        private TextMeshProUGUI text;
        private Image image;

        protected override void Init()
        {
            base.Init();
            // A later console still initializes its own view but does not replace the published
            // instance.
            if (Instance == null) Instance = this;
            View.SetActive(true);
            text = View.GetComponentInChildren<TextMeshProUGUI>();
            image = View.GetComponent<Image>();
            image.enabled = false;
        }

        public void Clear()
        {
            text.text = "";
            image.enabled = false;
        }

        public static bool IsEmpty()
        {
            // Reads through the static instance, so a console must have been initialized before
            // this is called.
            return Instance.text.text.IsNullOrEmpty();
        }

        public void LogGrayText(string message, float duration = 0)
        {
            LogMessage(message, duration, Settings.Instance.MsgConsGrayColor);
        }

        public void LogInfo(string message, float duration = 0)
        {
            LogMessage(message, duration, Settings.Instance.MsgConsInfoColor);
        }

        public void LogWarning(string message, float duration = 0)
        {
            LogMessage(message, duration, Settings.Instance.MsgConsWarningColor);
        }

        public void LogError(string message, float duration = 0)
        {
            LogMessage(message, duration, Settings.Instance.MsgConsErrorColor);
        }

        private void LogMessage(string message, float duration, Color color)
        {
            // A null or empty message clears the console instead of being shown.
            if (message.IsNullOrEmpty())
            {
                Clear();
                return;
            }
            // Zero or a negative value, which is the default for every Log method, means the
            // settings' default duration is used.
            if (duration <= 0) duration = Settings.Instance.MsgConsDefaultDuration;
            text.text = message;
            text.color = color;
            image.enabled = true;
            InvokeLater.Invoke(() => RemoveMessageIfSame(message), duration);
        }

        private void RemoveMessageIfSame(string message)
        {
            // Matching is by string content, so any later message with identical text counts as
            // the same one and is cleared too.
            if (text.text == message)
            {
                text.text = "";
                image.enabled = false;
            }
        }

        protected override string GetViewMarkerTag()
        {
            return "MessageConsole";
        }
    }
}
