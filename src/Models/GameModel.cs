using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Input;
using GameCore.UI;
using Redbus;
using Redbus.Events;
using UnityEngine;

namespace GameCore.Models
{
    /// <summary>
    /// Base of every model: a tree node with an optional view found by marker tag, bus
    /// subscriptions dropped on Destroy, and an Active flag that also shows or hides the view.
    /// </summary>
    public abstract class GameModel
    {
        public List<GameModel> Children { get; } = new List<GameModel>();
        public GameModel Parent { get; private set; }
        public GameObject View { get; protected set; }

        protected bool active;
        private bool initialized;
        private readonly List<SubscriptionToken> tokens = new List<SubscriptionToken>();

        protected GameModel(bool awake = true, params GameModel[] children)
        {
            active = awake;
            Children.AddRange(children);
        }

        public static Settings Settings => Settings.Instance;

        protected GameInput input => GameInput.Instance;

        /// <summary>
        /// Runs once: finds the view, then Init, then the children's SafeInit in order.
        /// </summary>
        public void SafeInit()
        {
            if (initialized) return;
            initialized = true;
            var tag = GetViewMarkerTag();
            if (View == null && tag != null) View = GameMain.Instance.ViewMarkerFor(tag);
            Init();
            for (var i = 0; i < Children.Count; i++) Children[i].SafeInit();
        }

        /// <summary>
        /// Inactive models skip their Update and their children's; a parent updates before its
        /// children.
        /// </summary>
        public void SafeUpdate()
        {
            SafeInit();
            if (!active) return;
            Update();
            for (var i = 0; i < Children.Count; i++) Children[i].SafeUpdate();
        }

        protected virtual void Init()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void Destroy()
        {
            tokens.Each(RedBus.Unsubscribe);
            tokens.Clear();
        }

        /// <summary>
        /// Does not initialise the child; callers SafeInit it afterwards.
        /// </summary>
        public void Add(GameModel child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        /// <summary>
        /// Counts only active siblings, as the menus move between active items only.
        /// </summary>
        public int IndexInParent() => Parent.Children.Where(x => x.Active).ToList().IndexOf(this);

        public bool Active
        {
            get => active;
            set
            {
                if (active == value) return;
                active = value;
                View?.SetActive(value);
                OnActiveChanged();
            }
        }

        protected virtual void OnActiveChanged()
        {
        }

        protected virtual string GetViewMarkerTag() => null;

        public virtual void ShowView(bool show = true) => View?.SetActive(show);

        public bool ViewVisible => View != null && View.activeSelf;

        public bool HasView(GameObject go) => View == go;

        public virtual bool MouseOverView() => View != null && View.IsMouseOverThis();

        protected virtual bool IsTooltipRightAnchored => true;

        public void ShowTooltip(int x, int y, string title, string text = null)
        {
            Tooltip.Instance.ShowNamed(GetType().Name, View?.transform, IsTooltipRightAnchored, x, y, title, text);
        }

        public void HideTooltip() => Tooltip.Instance.HideNamed(GetType().Name);

        protected void Subscribe<T>(Action<T> handler) where T : EventBase
        {
            tokens.Add(RedBus.SubscribeWithoutCleanup(handler));
        }

        protected void Subscribe<T>(Action handler) where T : EventBase => Subscribe<T>(_ => handler());

        protected void Publish<T>(T evt) where T : EventBase => RedBus.DirectPublish(evt);

        protected void Transition(string transition) => RedBus.DirectPublish(new GameStateTransitionEvent(transition));

        protected void TransitionForward() => Transition(GameStateTransitionEvent.FORWARD_KEY);

        protected void TransitionBack() => Transition(GameStateTransitionEvent.BACK_KEY);

        protected void NextFrame(Action action) => ExecuteNextFrame.Execute(action);

        public virtual void SaveReloadState(Dictionary<string, object> state)
        {
        }

        public virtual void LoadReloadState(Dictionary<string, object> state)
        {
        }

        /// <summary>
        /// A missing term shows its key; args are formatted in when given.
        /// </summary>
        public static string Loc(string key, params object[] args)
        {
            var text = Localization.Process(I2.Loc.LocalizationManager.GetTranslation(key) ?? key);
            return args.Length > 0 ? string.Format(text, args) : text;
        }

        public static string LocDef(string key, string defaultValue)
        {
            var text = I2.Loc.LocalizationManager.GetTranslation(key);
            return text == null ? defaultValue : Localization.Process(text);
        }

        /// <summary>
        /// Tutorial texts are the terms "Tutorial/{id}".
        /// </summary>
        public static string LocTut(int id) => Loc($"Tutorial/{id}");
    }
}
