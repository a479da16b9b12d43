// Stand-in for UnityEngine's rendering data types (Unity engine is not available here): sprites, shaders, materials
// with named colours, renderers that hold them, camera and animator state. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }

        public static Sprite Create(string name)
        {
            return new Sprite(name);
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Any name gives a shader, made on the first request and reused after that; Unity returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        internal Renderer m_Owner;

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
            m_Colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            m_Colors.TryGetValue(propertyName, out c);
            return c;
        }

        public void SetColor(string propertyName, Color value)
        {
            m_Colors[propertyName] = value;
        }
    }

    public class Renderer : Component
    {
        private Material m_SharedMaterial;
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // Like Unity: the first read gives this renderer its own copy of the shared material (a blank one when none).
        public Material material
        {
            get
            {
                if (m_SharedMaterial == null || m_SharedMaterial.m_Owner != this)
                {
                    Material copy = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material(Shader.Find("Sprites/Default"));
                    copy.name = copy.name + " (Instance)";
                    copy.m_Owner = this;
                    m_SharedMaterial = copy;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                if (value != null)
                {
                    value.m_Owner = this;
                }
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public int clearCount;

        /// <summary>
        /// Only counts the calls; there are no trail points to remove, as Unity's Clear does.
        /// </summary>
        public void Clear()
        {
            clearCount++;
        }
    }

    public class SpriteMask : Renderer
    {
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
    }

    public class Camera : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private List<string> m_Triggers = new List<string>();

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        /// <summary>
        /// A trigger stays set for good, and a repeated call adds nothing; in Unity, a transition
        /// that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (!m_Triggers.Contains(name))
            {
                m_Triggers.Add(name);
            }
        }
    }
}
