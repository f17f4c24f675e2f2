/*
 * Saves camera frames to numbered PNG files when Q is pressed. Init defers the search for the
 * first found camera and a render texture loaded from Resources through InvokeLater. On Q the
 * camera is pointed at that texture, and ExecuteNextFrame later reads the texture back, writes the
 * file and returns the camera to screen output. The static counter numbers the files.
 */
using System;
using System.IO;
using System.Linq;
using GameCore.Models;
using UnityEngine;

namespace GameCore
{
    public class SaveRenderTexture : GameModel
    {
        private static RenderTexture renderTexture;
        private static int counter;
        private static Camera camera;

        protected override void Init()
        {
            base.Init();
            InvokeLater.Invoke(FindCameraAndRenderTexture, 1);
        }

        private static void FindCameraAndRenderTexture()
        {
            camera = UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault();
            renderTexture = Resources.Load<RenderTexture>("TempRenderTexture");
        }

        protected override void Update()
        {
            base.Update();

            if (UnityEngine.Input.GetKeyDown(KeyCode.Q))
            {
                Debug.LogError("Saving");
                camera.targetTexture = renderTexture;
                // Deferring the readback gives the camera a frame to render into the texture; the
                // target is cleared only after saving.
                ExecuteNextFrame.Execute(() =>
                {
                    // Post-increment means the first file is numbered 0.
                    Save(renderTexture, $@"c:\Users\devuser\Desktop\rt{counter++}.png");
                    camera.targetTexture = null;
                });
            }
        }

        public static void Save(RenderTexture rt, string fileName)
        {
            // RGB24 drops the alpha channel, and false requests no mipmaps.
            var tex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
            // ReadPixels reads from RenderTexture.active, so the current one is saved here and
            // restored at the end.
            var curRT = RenderTexture.active;
            RenderTexture.active = rt;

            tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            tex.Apply();

            Save(tex, fileName);
            // The temporary Texture2D is destroyed once its PNG bytes are written.
            UnityEngine.Object.Destroy(tex);
            RenderTexture.active = curRT;
        }

        public static void Save(Texture2D tex, string fileName)
        {
            File.WriteAllBytes(fileName, tex.EncodeToPNG());
        }
    }
}
