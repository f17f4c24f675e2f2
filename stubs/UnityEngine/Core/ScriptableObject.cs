// Stand-in for UnityEngine's ScriptableObject and TextAsset: data assets made by the asset loader.
namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        internal TextAsset(string name, string text)
        {
            this.name = name;
            this.text = text;
        }

        public string text { get; }
    }
}
