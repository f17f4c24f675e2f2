/*
 * GameInput backed by Rewired player 0, with two extra duties. It tracks whether the last input
 * came from a joystick, and it lets left clicks on registered views count as button presses. The
 * controller flag starts from whether any joystick is present and is published once in Init. It is
 * then updated by connect and disconnect events and, each Update, by the type of the last active
 * controller. An InputMethodChangedEvent goes out on each change. Down and repeating button
 * queries also respect the current level's disabled-control list.
 */
using System;
using System.Linq;
using GameCore.Events;
using GameCore.Extensions;
using Rewired;
using UnityEngine;
using Object = UnityEngine.Object;
using static DefaultNamespace.CompileFlags;

namespace GameCore.Input
{
    public class RewiredGameInput : GameInput
    {
        private Player rewiredInput;
        private bool lastInputWasController;

        public RewiredGameInput()
        {
            rewiredInput = ReInput.players.GetPlayer(0);
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
            
            // On Switch builds the flag starts true even when no joystick is listed.
            lastInputWasController = rewiredInput.controllers.Joysticks.Any() || UNITY_SWITCH;
            
        }

        protected override void Init()
        {
            base.Init();
            
            NotifyChanges(lastInputWasController);
        }

        protected override void Destroy()
        {
            base.Destroy();
            
            // Removing the handlers added in the constructor stops a destroyed instance from
            // reacting to controller events.
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        }

        void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            UpdateControllerCount(true);
        }

        void UpdateControllerCount(bool justConnected)
        {
            // A connect event counts as a joystick without a query. On a disconnect the joystick
            // list decides, so with a second joystick still attached the flag stays true.
            var hasJoystick = justConnected || rewiredInput.controllers.Joysticks.Any();

            // An event is published only when the flag actually changes.
            if (!lastInputWasController && hasJoystick) 
                NotifyChanges(true);
            else if (lastInputWasController && !hasJoystick) 
                NotifyChanges(false);
        }

        void NotifyChanges(bool wasController)
        {
            lastInputWasController = wasController;

            Publish(new InputMethodChangedEvent(lastInputWasController));
        }
        
        void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            UpdateControllerCount(false);
        }

        bool IsActionAccepted(int actionId)
        {
            // With no level chosen, every action is accepted. Otherwise, any action id listed in
            // the level's ToDisableControls is refused.
            return GameCore.FSM.GameStateBlackboard.Level == null || 
                   !GameCore.FSM.GameStateBlackboard.Level.ToDisableControls.Contains(actionId);
        }

        public override bool GetButtonRepeating(int actionId)
        {
            return IsActionAccepted(actionId) && (rewiredInput.GetButtonRepeating(actionId) || GetButtonDownByMouse(actionId));
        }

        public override float GetAxis(int axisActionId)
        {
            return rewiredInput.GetAxis(axisActionId);
        }

        public override Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId)
        {
            return rewiredInput.GetAxis2D(xAxisActionId, yAxisActionId);
        }

        public override bool GetButton(int actionId)
        {
            // This query skips the level's disabled-control check, unlike GetButtonDown and
            // GetButtonRepeating. A mouse click counts only on the frame of the click.
            return rewiredInput.GetButton(actionId) || GetButtonDownByMouse(actionId);
        }

        public override bool GetButtonDown(int actionId)
        {
            return (IsActionAccepted(actionId) && (rewiredInput.GetButtonDown(actionId) || GetButtonDownByMouse(actionId)));
        }
        
        bool GetButtonDownByMouse(int actionId)
        {
            // A left click counts when it lands on any registered view that is mapped to this
            // action and marked clickable. Every view in viewToRewiredActionId needs an entry in
            // viewClickable, because the dictionary indexer throws for a missing key.
            return UnityEngine.Input.GetMouseButtonDown(0) &&  MouseInput.viewToRewiredActionId.Any(x => 
                x.Value == actionId && MouseInput.viewClickable[x.Key] && x.Key.IsMouseOverThis());
        }
        
        bool GetButtonUpByMouse(int actionId)
        {
            return UnityEngine.Input.GetMouseButtonUp(0) && MouseInput.viewToRewiredActionId.Any(x => 
                x.Value == actionId && MouseInput.viewClickable[x.Key] && x.Key.IsMouseOverThis());
        }

        public override float GetDeltaTime()
        {
            return Time.deltaTime;
        }

        public override bool WasController()
        {
            return lastInputWasController;
        }

        protected override void Update()
        {
            base.Update();
            
            var lastActiveController = rewiredInput.controllers.GetLastActiveController();
            NotifyChangesIfInputChanged(lastActiveController);
        }

        void NotifyChangesIfInputChanged(Controller lastActiveController)
        {
            // A frame with no active controller keeps the last value, and on Switch builds the
            // flag is never changed here.
            if (lastActiveController == null || UNITY_SWITCH) return;
            
            // Only a joystick counts as a controller, so keyboard or mouse activity sets the flag
            // to false.
            var wasController = lastActiveController.type == ControllerType.Joystick;
            if (wasController != lastInputWasController)
            {
                lastInputWasController = wasController;
                NotifyChanges(lastInputWasController);
            }
        }
    }
}
