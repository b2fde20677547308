// Stand-in for UnityEngine (Unity 4 API): Material and Shader; a material keeps the colours, textures and texture
// offsets/scales it is given; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with this name, even a name that matches no shader; Unity
        /// returns null in that case.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Shader shader;

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_props = new Dictionary<string, object>(source.m_props);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }

        T Get<T>(string key, T fallback)
        {
            object value;
            return m_props.TryGetValue(key, out value) ? (T)value : fallback;
        }

        /// <summary>The usual colour and texture of a shader, and whatever was set.</summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == "_MainTex" || m_props.ContainsKey(propertyName);
        }

        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTexture(string propertyName, Texture texture) { m_props[propertyName] = texture; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_props[propertyName + "_Offset"] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_props[propertyName + "_Scale"] = scale; }
        /// <summary>
        /// Sets up nothing and always reports success.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }
}
