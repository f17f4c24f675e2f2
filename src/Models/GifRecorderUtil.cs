/*
 * Builds a 32×32×32 color lookup volume in which each cell holds the palette color nearest to it.
 * ClosestIndex finds that color by a linear scan of Euclidean distances, and
 * AlternateSetupTexture3D runs it once per cell before filling a point-filtered, clamped
 * Texture3D.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace GameCore.Models {

    public class GifRecorderUtil
    {

        private static int ClosestIndex(Vector3[] vectors, Vector3 toFind)
        {
            // The strict less-than keeps the earliest index on ties; an empty array returns -1.
            var shortestDistance = float.MaxValue;
            float distance;
            var foundIndex = -1;
            int index = 0;
            for (; index < vectors.Length; index++)
            {
                var vector = vectors[index];
                distance = Vector3.Distance(vector, toFind);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    foundIndex = index;
                }
            }
            return foundIndex;
        }
        
        private static Texture AlternateSetupTexture3D(Color32[] colors)
        {
            var resolution = 32;
            Texture3D texture3D = new Texture3D(resolution, resolution, resolution, TextureFormat.RGB24, false)
            {
                hideFlags = HideFlags.HideAndDontSave,
                wrapMode = TextureWrapMode.Clamp,
                filterMode = FilterMode.Point,
                anisoLevel = 0
            };
            // Palette colors are scaled into grid units from 0 to 32 so they compare directly with
            // integer cell coordinates.
            var numXYZ = resolution*resolution*resolution;
            var colorVectors = new Vector3[colors.Length];
            for (var index = 0; index < colorVectors.Length; index++)
            {
                colorVectors[index] = new Vector3(colors[index].r / 255f, colors[index].g / 255f, colors[index].b / 255f) * resolution;
            }

            var newPixels = new Color32[numXYZ];
            for (var volumeNum = 0; volumeNum < numXYZ; volumeNum++)
            {
                // Red varies fastest, then green, then blue, matching Texture3D pixel order;
                // volumeNum 1057 gives red 1, green 1 and blue 1.
                var blue = (volumeNum / (resolution * resolution)) % resolution;
                var green = (volumeNum / resolution) % resolution;
                var red = volumeNum % resolution;

                var volumeCoord = new Vector3(red, green, blue);
                // Needs at least one palette color; the scan costs 32768 cells times the palette
                // size in distance checks.
                var closestColorIndex = ClosestIndex(colorVectors, volumeCoord);
                newPixels[volumeNum] = colors[closestColorIndex];
            }
            texture3D.SetPixels32(newPixels);
            texture3D.Apply(false);

            return texture3D;
        }
    }
}
