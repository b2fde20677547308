// Stand-in for ex2D v1 (exDev, 2D sprites): exSprite, exSpriteFont, exAtlas and exSpriteAnimation, whose clips play for their length over game time; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : UnityEngine.Object
{
    [Serializable]
    public class Element
    {
        public string name;
        public Rect coords;
    }

    public Element[] elements = new Element[0];

    public int GetIndexByName(string name)
    {
        return Array.FindIndex(elements, e => e.name == name);
    }
}

public class exSprite : MonoBehaviour
{
    public Color color = Color.white;
    public float width;
    public float height;
    public exAtlas atlas;
    public int index;
    public bool customSize;

    public void SetSprite(exAtlas newAtlas, int newIndex)
    {
        atlas = newAtlas;
        index = newIndex;
    }
}

public class exSpriteFont : MonoBehaviour
{
    public string text = string.Empty;
    public Color topColor = Color.white;
    public Color botColor = Color.white;
    public Color outlineColor = Color.black;
    public Vector2 scale = Vector2.one;
}

[Serializable]
public class exSpriteAnimClip
{
    public string name;
    public float length = 1f;
    public WrapMode wrapMode = WrapMode.Once;
}

public class exSpriteAnimation : MonoBehaviour
{
    public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();

    private exSpriteAnimClip m_playing;
    private float m_time;

    public exSpriteAnimClip GetClip(string name)
    {
        return animations.Find(c => c.name == name);
    }

    public void Play(string name)
    {
        m_playing = GetClip(name);
        m_time = 0f;
    }

    public void Stop()
    {
        m_playing = null;
    }

    public bool IsPlaying(string name)
    {
        return m_playing != null && (string.IsNullOrEmpty(name) || m_playing.name == name);
    }

    /// <summary>
    /// Does nothing here, so the shown frame never changes; ex2D's own method jumps the named clip
    /// to that frame.
    /// </summary>
    public void SetFrame(string name, int frame)
    {
    }

    private void Update()
    {
        if (m_playing == null)
        {
            return;
        }
        m_time += Time.deltaTime;
        if (m_time >= m_playing.length && m_playing.wrapMode != WrapMode.Loop && m_playing.wrapMode != WrapMode.PingPong && m_playing.wrapMode != WrapMode.ClampForever)
        {
            Stop();
        }
    }
}
