/*
 * Maps the mouse pointer onto the ground plane as a rounded world point and tile position. It
 * swaps the cursor image between open and closed as the left button is held and released. The open
 * image is first set after a delay of 1 from Init, and any movement input makes a hidden cursor
 * visible again.
 */
using DG.Tweening;
using GameCore.Core;
using GameCore.Models;
using GameCore.Movement;
using State.Entities;
using UnityEngine;

namespace GameCore.UI
{
    using Input = UnityEngine.Input;
    public class MouseCursor : GameModel
    {        
        /// <summary>
        /// Starts as true, so a released button on the first frames changes nothing until the
        /// delayed call in Init sets the open image.
        /// </summary>
        private bool previouslyOpen = true;

        protected override string GetViewMarkerTag()
        {
            return "MouseCursor";
        }

        public Vector3 Position => Input.mousePosition;

        public TilePosition TilePosition()
        {
            return new TilePosition(WorldPosition());
        }

        public void Hide()
        {
            Cursor.visible = false;
            Tooltip.Instance.Hide();
        }

        public Vector3 WorldPosition()
        {
            if (CameraHolder.Camera == null) return Vector3.zero;
            
            Ray ray = CameraHolder.Camera.ScreenPointToRay(Position);
            Plane plane = new Plane(Vector3.up, Vector3.zero);
            // A ray parallel to the y = 0 plane, or pointing away from it, misses the plane and
            // gives the origin.
            Vector3 point = plane.Raycast(ray, out float rayDist) ? ray.GetPoint(rayDist) : Vector3.zero;
            // Rounding x and z snaps the point to whole units, so (2.4, 0, 3.6) becomes (2, 0, 4).
            point.x = Mathf.Round(point.x);
            point.z = Mathf.Round(point.z);
            return point;
        }

        protected override void Init()
        {
            base.Init();
            InvokeLater.Invoke(() => SetCursor(true), 1);
        }

        private static void SetCursor(bool open = false)
        {
            // The closed image is loaded while the left button is held.
            Texture2D tex = Resources.Load<Texture2D>(open ? "mouse/mouse_cursor_old" : "mouse/mouse_cursor_old_closed");
            // The hotspot (3, 5) is the pixel of the texture that acts as the click point.
            Cursor.SetCursor(tex, new Vector2(3, 5), CursorMode.Auto);
        }

        protected override void Update()
        {
            base.Update();
            if (input.GetAxis2D(Actions.MoveX, Actions.MoveY).magnitude > 0) Cursor.visible = true;

            bool currentlyOpen = !Input.GetMouseButton(0);
            // The texture is reloaded only when the button state changes, not on every frame.
            if (previouslyOpen != currentlyOpen)
            {
                previouslyOpen = currentlyOpen;
                SetCursor(previouslyOpen);
            }
        }
    }
}
