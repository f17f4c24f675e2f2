/*
 * Reads Unity's legacy input every update and logs or copies mouse positions, expressed in a
 * 1920x1080 reference space whatever the real screen size. Mouse button 3 logs the input string
 * and every KeyCode pressed that frame. A left click logs the position and its delta from the
 * previous left click. Holding the right or middle button writes centre-origin coordinates into
 * Settings.Instance.OverheadUiTempPos every frame. Right also copies them to the clipboard, while
 * middle projects the cursor onto the ground plane y=0 and copies that world point instead.
 */
using System;
using CookGame.Scripts.Misc;
using GameCore.Models;
using UnityEngine;

namespace GameCore
{
    public class DebugMousePosition : GameModel
    {
        /// <summary>
        /// Reference-space position of the last left click, kept only to compute the logged delta;
        /// it starts at the origin, so the first delta equals the first position.
        /// </summary>
        private Vector2 previousPos = Vector2.zero;

        protected override void Update()
        {
            base.Update();

            if (UnityEngine.Input.GetMouseButtonDown(3))
            {
                Debug.LogError("DETECTED " + UnityEngine.Input.inputString);

                var values = Enum.GetValues(typeof(KeyCode));
                
                // Checks each KeyCode value with GetKeyDown, so several keys pressed in the same
                // frame are all logged.
                foreach (KeyCode code in values)
                {
                    if (UnityEngine.Input.GetKeyDown(code)) Debug.Log(("KeyCode down: " + code.ToString()));
                }
            }

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                var screenPos = UnityEngine.Input.mousePosition;
                // Scales pixels to the 1920x1080 reference, e.g. x=480 on a 960-pixel-wide screen
                // becomes 960.
                var relPos = new Vector2(1920f * screenPos.x / Screen.width, 1080f * screenPos.y / Screen.height);
                Debug.LogError($"MP:{screenPos} // RelPos: {relPos.x},{relPos.y} // DELTA: {relPos.x - previousPos.x}, {relPos.y - previousPos.y}");
                previousPos = relPos;
            }

            if (UnityEngine.Input.GetMouseButton(1))
            {
                var screenPos = UnityEngine.Input.mousePosition;
                // Subtracting 960 and 540 moves the origin to the screen centre: the centre maps
                // to (0,0) and the bottom-left corner to (-960,-540).
                var relPos = new Vector2(1920f * screenPos.x / Screen.width - 960, 1080f * screenPos.y / Screen.height - 540);
                Settings.Instance.OverheadUiTempPos = relPos;
                // The clipboard gets the coordinates truncated toward zero as "x, y".
                GUIUtility.systemCopyBuffer = $"{(int) relPos.x}, {(int) relPos.y}"; 
            }

            if (UnityEngine.Input.GetMouseButton(2))
            {
                var screenPos = UnityEngine.Input.mousePosition;
                var relPos = new Vector2(1920f * screenPos.x / Screen.width - 960, 1080f * screenPos.y / Screen.height - 540);
                Settings.Instance.OverheadUiTempPos = relPos;

                var ray = UI.CameraHolder.Camera.ScreenPointToRay(UnityEngine.Input.mousePosition);
                // Plane through the world origin with an upward normal, i.e. the ground at y=0.
                var plane = new Plane(Vector3.up, Vector3.zero);
                var t = -1f;

                // Raycast returns false when the ray is parallel to the plane or the plane lies
                // behind the ray's origin.
                var rayHit = plane.Raycast(ray, out t);
                if (!rayHit)
                {
                    Debug.LogError($"No hit!");
                }
                else
                {
                    var projectedPoint = ray.GetPoint(t);
                    Debug.LogError($"World point:{projectedPoint.x}//{projectedPoint.y}//{projectedPoint.z}");
                    // Copies only x and z, each suffixed with f, as a float pair.
                    GUIUtility.systemCopyBuffer = $"{projectedPoint.x}f, {projectedPoint.z}f";
                }
            }
        }
    }
}
