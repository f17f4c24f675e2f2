// Stand-in for UnityEngine's Renderer and MeshRenderer: draw nothing; bounds come from the object's position and a serialized center/size.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Vector3 center;              // bounds centre, offset from the object's world position
        public Vector3 size = Vector3.one;  // bounds size

        Material m_Material;

        public Bounds bounds => new Bounds(transform.position + center, size);

        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public class MeshRenderer : Renderer { }
}
