// Stand-in for UnityEngine's Camera: renders nothing; screen/world conversion is a plain perspective projection onto Screen.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public CameraType cameraType { get; set; } = CameraType.Game;
        public RenderTexture targetTexture { get; set; }
        public Scene scene => gameObject.scene;

        /// <summary>
        /// Only these three settings and the world pose are copied; Unity also copies all other
        /// camera settings and the layer.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            cameraType = other.cameraType;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        // Pixels per unit at distance 1 along the view axis.
        float Focal => Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var f = Focal / p.z;
            return new Vector3(Screen.width / 2f + p.x * f, Screen.height / 2f + p.y * f, p.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var f = Focal;
            var d = new Vector3((pos.x - Screen.width / 2f) / f, (pos.y - Screen.height / 2f) / f, 1f);
            return new Ray(transform.position, transform.rotation * d);
        }
    }
}
