// Stand-in for UnityEngine's Camera: one orthographic main camera over a fixed 36 x 20 arena centred on the origin.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private const float HalfWidth = 18f, HalfHeight = 10f;
        private static readonly List<Camera> cameras = new List<Camera>();

        public static Camera main
        {
            get
            {
                foreach (Camera c in Live())
                    if (c.enabled) return c;
                // With no enabled camera, this creates a new one at z -10, while Unity returns
                // null when no camera tagged MainCamera exists.
                var go = new GameObject("Main Camera");
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.AddComponent<Camera>();
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var found = new List<Camera>();
                foreach (Camera c in Live())
                    if (c.enabled && c.gameObject.activeInHierarchy) found.Add(c);
                return found.ToArray();
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 at = transform.position;
            return new Vector3(at.x - HalfWidth + 2f * HalfWidth * position.x, at.y - HalfHeight + 2f * HalfHeight * position.y, position.z + at.z);
        }

        internal override void OnAttached() { cameras.Add(this); }

        private static List<Camera> Live()
        {
            cameras.RemoveAll(c => c == null);
            return new List<Camera>(cameras);
        }
    }
}
