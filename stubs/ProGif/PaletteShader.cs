// Stand-in for PaletteShader, the GIF palette shader's helper: shader work, so its lookup texture is a blank 32x32x32 volume.
using UnityEngine;

public static class PaletteShader
{
    public static Texture3D SetupTexture3D(Color32[] colors) => new Texture3D(32, 32, 32, TextureFormat.RGB24, false);
}
