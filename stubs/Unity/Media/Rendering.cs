// Stand-in for the Unity engine (UnityEngine.Renderer and its kinds, Material, Shader, Camera, Graphics, Gizmos, TextMesh):
// plain state, no drawing; Camera.Render runs the camera's OnRenderImage effects over pixel buffers.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");

        readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var property in source.properties)
                properties[property.Key] = property.Value;
        }

        // The main color; white until set, as in the standard shader.
        public Color color
        {
            get { return HasProperty(ColorId) ? GetColor(ColorId) : Color.white; }
            set { SetColor(ColorId, value); }
        }

        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return properties.ContainsKey(nameID); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { properties[nameID] = value; }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { properties[nameID] = value; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { properties[nameID] = value; }

        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID)
        {
            object value;
            return properties.TryGetValue(nameID, out value) && value is Color ? (Color)value : default(Color);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;
        [SerializeField] string m_SortingLayerName = "Default";
        bool instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        // A unit box around the transform's position, scaled like it: there are no meshes here.
        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); instanced = false; }
        }

        // As in Unity, the first use gives this renderer its own copies of the shared materials.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new[] { new Material((Shader)null) };
                    instanced = true;
                }
                return materials[0];
            }
            set { m_Materials = new[] { value }; instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    var copies = new Material[m_Materials.Length];
                    for (int i = 0; i < copies.Length; i++)
                        copies[i] = m_Materials[i] == null ? null : new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_Materials = copies;
                    instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); instanced = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] RenderTexture m_TargetTexture;

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        // Renders one frame: OnRenderObject goes to the running scripts, then the scene image (blank here) goes through
        // the OnRenderImage(src, dest) of the camera's enabled scripts in order, the last one writing to targetTexture
        // (null: the screen).
        public void Render()
        {
            UnityHost.Engine.SendToAll("OnRenderObject", null);
            int w = targetTexture != null ? targetTexture.width : Screen.width;
            int h = targetTexture != null ? targetTexture.height : Screen.height;
            var effects = new List<KeyValuePair<MonoBehaviour, MethodInfo>>();
            foreach (var script in GetComponents<MonoBehaviour>())
            {
                if (!script.enabled)
                    continue;
                var method = script.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                if (method != null)
                    effects.Add(new KeyValuePair<MonoBehaviour, MethodInfo>(script, method));
            }

            var source = new RenderTexture(w, h, 24);
            if (effects.Count == 0)
            {
                Graphics.Blit(source, targetTexture);
                return;
            }
            for (int i = 0; i < effects.Count; i++)
            {
                var dest = i == effects.Count - 1 ? targetTexture : new RenderTexture(w, h, 24);
                try
                {
                    effects[i].Value.Invoke(effects[i].Key, new object[] { source, dest });
                }
                catch (TargetInvocationException e)
                {
                    UnityHost.Engine.Report(e.InnerException ?? e);
                }
                source = dest;
            }
        }
    }

    public static class Graphics
    {
        // Copies source into dest (scaled to dest's size). The material's shader is not run: there is no GPU.
        // A null dest is the screen, which keeps no pixels here.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest != null && source != null)
                dest.CopyScaledFrom(source);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }
    }

    // Editor drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
