// Stand-in for the engine's Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, TextMesh and
// Projector (UnityEngine): on/off switches, material slots (with the per-renderer copy made on the
// first read of material), world bounds, line points and text. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool rendererEnabled = true;
        Material[] rendererMaterials = new Material[0];
        // The copies this renderer made on reading material(s); a clone of the object makes its own.
        [NonSerialized] Material[] ownMaterials;

        public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }

        Material[] Slots { get { return rendererMaterials ?? (rendererMaterials = new Material[0]); } }

        public Material sharedMaterial
        {
            get { return Slots.Length > 0 ? Slots[0] : null; }
            set
            {
                if (Slots.Length == 0) rendererMaterials = new Material[1];
                rendererMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Slots.Clone(); }
            set { rendererMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The first read gives this renderer its own copy of the shared material (named "... (Instance)");
        // the shared asset is never changed through it. A renderer without a material gets a default one.
        public Material material
        {
            get
            {
                if (Slots.Length == 0 || rendererMaterials[0] == null)
                {
                    Material def = new Material(Shader.Find("Standard"));
                    def.name = "Default-Material";
                    sharedMaterial = def;
                }
                return OwnCopy(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[Slots.Length];
                for (int i = 0; i < result.Length; i++) result[i] = rendererMaterials[i] == null ? null : OwnCopy(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material OwnCopy(int slot)
        {
            if (ownMaterials == null || ownMaterials.Length != rendererMaterials.Length)
            {
                Material[] grown = new Material[rendererMaterials.Length];
                if (ownMaterials != null) Array.Copy(ownMaterials, grown, Math.Min(ownMaterials.Length, grown.Length));
                ownMaterials = grown;
            }
            Material current = rendererMaterials[slot];
            if (!ReferenceEquals(current, ownMaterials[slot]))
            {
                Material copy = new Material(current);
                copy.name = current.name.EndsWith(" (Instance)") ? current.name : current.name + " (Instance)";
                rendererMaterials[slot] = copy;
                ownMaterials[slot] = copy;
            }
            return rendererMaterials[slot];
        }

        // World-space box: the mesh's bounds through the transform, else a unit box at the position.
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter filter = gameObject == null ? null : gameObject.GetComponent<MeshFilter>();
                Mesh mesh = filter == null ? null : filter.sharedMesh;
                return WorldBounds(mesh);
            }
        }

        protected Bounds WorldBounds(Mesh mesh)
        {
            Transform t = transform;
            if (mesh == null || mesh.vertexCount == 0)
                return new Bounds(t == null ? Vector3.zero : t.position, Vector3.one);
            Bounds local = mesh.bounds;
            if (t == null) return local;
            Vector3 c = local.center, e = local.extents;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z));
                Vector3 w = t.TransformPoint(corner);
                if (i == 0) { min = w; max = w; continue; }
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh skinnedMesh;
        Transform[] skinBones = new Transform[0];

        public Mesh sharedMesh { get { return skinnedMesh; } set { skinnedMesh = value; } }
        public Transform[] bones { get { return skinBones; } set { skinBones = value; } }

        /// <summary>
        /// Bones take no part here: the mesh's rest-pose bounds go through this object's transform.
        /// Unity bases skinned bounds on the root bone and the skin's local bounds.
        /// </summary>
        public override Bounds bounds { get { return WorldBounds(skinnedMesh); } }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        /// <summary>
        /// Nothing here can set this to false, so points are always read as world positions; in
        /// Unity, useWorldSpace can make them local to the transform.
        /// </summary>
        bool worldSpace = true;

        Vector3[] Points { get { return points ?? (points = new Vector3[0]); } }

        public int positionCount
        {
            get { return Points.Length; }
            set
            {
                Vector3[] grown = new Vector3[Math.Max(0, value)];
                Array.Copy(Points, grown, Math.Min(Points.Length, grown.Length));
                points = grown;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= Points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }

        /// <summary>
        /// Only the points count toward these bounds; Unity's line bounds also take in the line
        /// width.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (Points.Length == 0) return new Bounds(transform == null ? Vector3.zero : transform.position, Vector3.zero);
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (int i = 0; i < points.Length; i++)
                {
                    Vector3 w = worldSpace || transform == null ? points[i] : transform.TransformPoint(points[i]);
                    if (i == 0) { min = w; max = w; continue; }
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class TextMesh : Component
    {
        string meshText = "";
        Color meshColor = Color.white;
        int meshFontSize;

        public string text { get { return meshText; } set { meshText = value; } }
        public Color color { get { return meshColor; } set { meshColor = value; } }
        public int fontSize { get { return meshFontSize; } set { meshFontSize = value; } }
    }

    public class Projector : Behaviour
    {
        Material projectorMaterial;
        bool projectorOrthographic;
        float projectorOrthographicSize = 10f;

        public Material material { get { return projectorMaterial; } set { projectorMaterial = value; } }
        public bool orthographic { get { return projectorOrthographic; } set { projectorOrthographic = value; } }
        public float orthographicSize { get { return projectorOrthographicSize; } set { projectorOrthographicSize = value; } }
    }
}
