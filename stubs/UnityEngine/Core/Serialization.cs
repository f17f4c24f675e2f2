// Stand-in for the UnityEngine.Serialization namespace: src/ only imports it (Models/Audio/Sounds.cs).
namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
