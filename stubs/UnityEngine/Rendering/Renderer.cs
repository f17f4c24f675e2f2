// Stand-in for UnityEngine's Renderer and MeshRenderer: draw nothing; bounds are a unit box at the object's position.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;

        public Bounds bounds => new Bounds(transform.position, Vector3.one);

        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public class MeshRenderer : Renderer { }
}
