/*
 * Builds the game's service models in a fixed order when initialised. AddModel adds each as a
 * child and records it in the type registry supplied to the constructor. GameInput.Instance is
 * assigned before it is added, so the static and the registry entry refer to the same object. Init
 * ends by choosing the full or demo progression from settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.FSM;
using GameCore.Input;
using GameCore.Misc;
using GameCore.Models;
using GameCore.Phases.Undo;
using GameCore.Tests.Misc;
using GameCore.UI;

namespace GameCore
{
    public class RootModel : GameModel
    {
        /// <summary>
        /// Keyed by the generic argument T of AddModel rather than the runtime type; a second model
        /// added with the same T replaces the first entry.
        /// </summary>
        private readonly Dictionary<Type, GameModel> registry;

        public RootModel(Dictionary<Type, GameModel> registry) : base(awake: true)
        {
            this.registry = registry;
        }

        protected override void Init()
        {
            base.Init();

            AddModel(new NNTestRunner());
            AddModel(new Postman());

            var key = "";
            if (!key.IsNullOrEmpty()) Postman.forceCloudInEditor = true;
            GameInput.Instance = new NewTRGI();

            AddModel(new RedBus());
            AddModel(GameInput.Instance);
            AddModel(new Localization());
            AddModel(new DisplayVersion());
            AddModel(new ExecuteNextFrame());
            AddModel(new InvokeLater());
            AddModel(new Models.Audio.Sounds());
            AddModel(new MouseCursor());
            AddModel(new FloorGrid());
            AddModel(new Tooltip());
            AddModel(new FloorIndicator());
            AddModel(new MessageConsole());
            AddModel(new DisplayRecipes());
            AddModel(new DisplayGoals());
            AddModel(new DisplayStats());
            AddModel(new Models.ControlsUI.DisplayControls());
            AddModel(new GameStateMachine());
            AddModel(new TimelineManager());
            AddModel(new UndoManager());

            // ProgressionIsFullGame selects between the two progressions looked up by name.
            if (GameModel.Settings.ProgressionIsFullGame) SingleProgression("ProgressionFull");
            else SingleProgression("ProgressionDemo");
        }

        public static void SingleProgression(string progressionName)
        {
            // FirstOrDefault leaves Progression null when no progression has that name, and the
            // first match wins when names repeat.
            GameModel.Settings.Progression = GameModel.Settings.AllProgressions.FirstOrDefault(x => x.name == progressionName);
        }

        private T AddModel<T>(T model) where T : GameModel
        {
            Add(model);
            // Indexer assignment overwrites an existing key instead of throwing.
            registry[typeof(T)] = model;
            return model;
        }
    }
}
