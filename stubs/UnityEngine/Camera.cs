// Stand-in for Unity's Camera (a perspective camera whose screen-to-world maths follows its
// transform and projection matrix) and the scene components that only keep values here: Light,
// AudioSource, Renderer/MeshRenderer, MeshFilter, Collider/MeshCollider, RenderSettings, Gizmos
// (draws nothing) and Physics (no physics: nothing is hit).
namespace UnityEngine {
    public class Camera : Behaviour {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
        public bool layerCullSpherical;
        public float[] layerCullDistances = new float[32];
        Matrix4x4? customProjection;

        // The first active enabled camera tagged MainCamera, else the first active one.
        public static Camera main {
            get {
                Camera first = null;
                foreach (GameObject g in GameObject.all)
                    if (g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) {
                        if (g.tag == "MainCamera") return c;
                        first ??= c;
                    }
                return first;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Matrix4x4 projectionMatrix {
            get {
                if (customProjection.HasValue) return customProjection.Value;
                float f = 1 / (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                Matrix4x4 m = new Matrix4x4();
                m[0, 0] = f / aspect;
                m[1, 1] = f;
                m[2, 2] = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
                m[2, 3] = -2 * farClipPlane * nearClipPlane / (farClipPlane - nearClipPlane);
                m[3, 2] = -1;
                return m;
            }
            set { customProjection = value; }
        }

        // position.z is the distance in front of the camera; x and y are pixels from the bottom left.
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Matrix4x4 m = projectionMatrix;
            float z = position.z, w = -m[3, 2] * z + m[3, 3];
            float a = (2 * position.x / Screen.width - 1) * w + m[0, 2] * z - m[0, 3];
            float b = (2 * position.y / Screen.height - 1) * w + m[1, 2] * z - m[1, 3];
            float det = m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0];
            Vector3 view = new Vector3((a * m[1, 1] - b * m[0, 1]) / det, (b * m[0, 0] - a * m[1, 0]) / det, z);
            return transform.position + transform.rotation * view;
        }

        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1)) - near);
        }
    }

    public class Light : Behaviour {
        public Color color = Color.white;
        public float intensity = 1;
        public LightShadows shadows;
    }

    public class AudioSource : Behaviour {
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Renderer : Component {
        [System.NonSerialized] bool ownMaterial;
        public Material sharedMaterial { get; set; }
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public bool enabled { get; set; } = true;

        // The first read gives this renderer its own copy of the shared material, as Unity does.
        public Material material {
            get {
                if (!ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
                ownMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Collider : Component { }
    public class MeshCollider : Collider {
        public Mesh sharedMesh { get; set; }
    }

    public static class RenderSettings {
        public static bool fog { get; set; }
    }

    public static class Gizmos {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Physics {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
    }
}
