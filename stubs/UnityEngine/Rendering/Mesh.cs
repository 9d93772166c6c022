// Stand-in for the engine's Mesh and MeshFilter (UnityEngine): vertex, triangle, normal and uv arrays
// (copies in and out, as in the engine), bounds from the vertices, and the filter's per-object copy.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        int[] meshTriangles = new int[0];
        Vector3[] meshNormals = new Vector3[0];
        Vector2[] meshUv = new Vector2[0];
        Bounds meshBounds;

        public Mesh() { }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        int VertexCount { get { return meshVertices == null ? 0 : meshVertices.Length; } }

        public int vertexCount { get { return VertexCount; } }

        public Vector3[] vertices
        {
            get { return Copy(meshVertices); }
            set
            {
                Vector3[] v = Copy(value);
                if (meshTriangles != null)
                    foreach (int t in meshTriangles)
                        if (t >= v.Length)
                        {
                            Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                            return;
                        }
                meshVertices = v;
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return Copy(meshTriangles); }
            set
            {
                int[] t = Copy(value);
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in t)
                    if (i < 0 || i >= VertexCount)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                meshTriangles = t;
            }
        }

        public Vector2[] uv { get { return Copy(meshUv); } set { if (SameLength(value, "uv")) meshUv = Copy(value); } }

        bool SameLength(Array a, string what)
        {
            if (a == null || a.Length == 0 || a.Length == VertexCount) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        public Bounds bounds { get { return meshBounds; } set { meshBounds = value; } }

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshTriangles = new int[0];
            meshNormals = new Vector3[0];
            meshUv = new Vector2[0];
            meshBounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (VertexCount == 0) { meshBounds = new Bounds(); return; }
            Vector3 min = meshVertices[0], max = meshVertices[0];
            foreach (Vector3 v in meshVertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            meshBounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Each vertex gets the normalized sum of the (area-weighted) face normals of its triangles.
        public void RecalculateNormals()
        {
            int n = VertexCount;
            Vector3[] result = new Vector3[n];
            int[] t = meshTriangles ?? new int[0];
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = meshVertices[t[i]], b = meshVertices[t[i + 1]], c = meshVertices[t[i + 2]];
                Vector3 face = Vector3.Cross(b - a, c - a);
                result[t[i]] += face; result[t[i + 1]] += face; result[t[i + 2]] += face;
            }
            for (int i = 0; i < n; i++) result[i] = result[i].normalized;
            meshNormals = result;
        }

        internal Mesh Duplicate(string newName)
        {
            Mesh m = new Mesh();
            m.name = newName;
            m.meshVertices = Copy(meshVertices);
            m.meshTriangles = Copy(meshTriangles);
            m.meshNormals = Copy(meshNormals);
            m.meshUv = Copy(meshUv);
            m.meshBounds = meshBounds;
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh filterMesh;
        // The copy this filter made on the first read of mesh; a clone of the object gets its own.
        [NonSerialized] Mesh ownMesh;

        public Mesh sharedMesh { get { return filterMesh; } set { filterMesh = value; } }

        public Mesh mesh
        {
            get
            {
                if (filterMesh == null) { ownMesh = filterMesh = new Mesh(); return filterMesh; }
                if (!ReferenceEquals(filterMesh, ownMesh))
                {
                    ownMesh = filterMesh.Duplicate(filterMesh.name + " Instance");
                    filterMesh = ownMesh;
                }
                return filterMesh;
            }
            set { filterMesh = value; }
        }
    }
}
