// Stand-in for Unity's Mesh: keeps its arrays (copied in and out, as Unity does) and works out
// per-vertex normals and bounds from them.
namespace UnityEngine {
    /// <summary>
    /// Holds copies of the mesh arrays and derives area-weighted vertex normals and an axis-aligned
    /// box from them, with no upload to the GPU.
    /// </summary>
    public class Mesh : Object {
        Vector3[] vertexArray = new Vector3[0], normalArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Vector4[] tangentArray = new Vector4[0];
        Color[] colorArray = new Color[0];
        int[] triangleArray = new int[0];
        internal Vector3 boundsCenter, boundsSize;

        public Vector3[] vertices { get { return Copy(vertexArray); } set { vertexArray = Copy(value); } }
        public Vector3[] normals { get { return Copy(normalArray); } set { normalArray = Copy(value); } }
        public Vector2[] uv { get { return Copy(uvArray); } set { uvArray = Copy(value); } }
        public Vector4[] tangents { get { return Copy(tangentArray); } set { tangentArray = Copy(value); } }
        public Color[] colors { get { return Copy(colorArray); } set { colorArray = Copy(value); } }
        public int[] triangles { get { return Copy(triangleArray); } set { triangleArray = Copy(value); } }
        public int vertexCount { get { return vertexArray.Length; } }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) {
            // Unity also stores line, point and quad topologies and a separate index list per
            // submesh; this stub keeps only Triangles indices and ignores submesh.
            if (topology == MeshTopology.Triangles) triangles = indices;
        }

        // Each vertex gets the normalised sum of the (area-weighted) normals of its triangles.
        public void RecalculateNormals() {
            Vector3[] n = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3) {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normalArray = n;
        }

        public void RecalculateBounds() {
            if (vertexArray.Length == 0) { boundsCenter = boundsSize = Vector3.zero; return; }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (Vector3 v in vertexArray) {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            boundsCenter = (min + max) / 2;
            boundsSize = max - min;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
    }
}
