// Stand-in for UnityEngine's rendering and cursor enums: the members src/ names.
namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }
    public enum FilterMode { Point = 0 }
    public enum TextureWrapMode { Clamp = 1 }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum RenderTextureReadWrite { Linear = 1, sRGB = 2 }
    public enum CameraType { Game = 1 }
    public enum CursorMode { Auto = 0 }
}
