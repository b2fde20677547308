/*
 * Draws a dotted line between two points as a row of pooled quad GameObjects parented to this
 * object. SetLine returns the previous dots to the free stack and places new ones from pos1
 * towards pos2. For each dot it asks a caller-supplied function for a size and colour from the
 * dot's fraction of the line length. DefaultLine builds such a function that shrinks and fades
 * dots along the line. Awake must run before the first dot is made, since it creates the shared
 * plane mesh.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Tools;


public class DotedLineDrawer : MonoBehaviour
{
    public struct DotParam
    {
        public float  DotSize;
        public Color  DotColor;
    }

    public Material DotMaterial;
    public Texture  DotTexture;
    public float    SpaceBetweenDots = 5f;
    public Color DotColor = Color.white;
    public Color DotBorderColor = Color.black;
    public float DotBorderWidth = 0.25f;

    private Material m_mtl;
    private Mesh     m_mesh;
    private Stack<GameObject> m_freeDots = new Stack<GameObject>();
    private List<GameObject>  m_usedDots = new List<GameObject>();

    void Awake() 
    {
        if (DotTexture == null)
        {
            // Without an assigned texture, a 64-pixel radial dot with a border is generated from
            // the colour settings.
            this.DotTexture = TextureGenerator.CreateRadialTextureWithBorder(64, DotColor, DotBorderWidth, DotBorderColor, true, false);
        }
        this.m_mtl = new Material(this.DotMaterial);
        this.m_mtl.mainTexture = this.DotTexture;
        this.m_mesh = GeomUtils.CreatePlaneMesh(1f, 1f);
    }

    private GameObject GetDotObject()
    {
        GameObject dotObj = null;
        if (m_freeDots.Count == 0)
        {
            dotObj = new GameObject("dot", new Type[]{ typeof(MeshFilter), typeof(MeshRenderer) });
            dotObj.transform.parent = gameObject.transform;

            MeshFilter mf = dotObj.GetComponent<MeshFilter>();
            mf.mesh = m_mesh;
            
            // Reading renderer.material gives each dot its own material instance, so SetDot
            // colours one dot only.
            dotObj.renderer.material = DotMaterial;
            if (DotTexture != null)
            {
                dotObj.renderer.material.mainTexture = DotTexture;
            }
        }
        else
        {
            // A reused dot keeps its old scale and colour until SetDot runs.
            dotObj = m_freeDots.Pop();
        }
        dotObj.SetActive(true);
        m_usedDots.Add(dotObj);
        return dotObj;
    }

    public void ClearLine()
    {
        foreach(GameObject dot in m_usedDots)
        {
            dot.SetActive(false);
            m_freeDots.Push(dot);
        }
        m_usedDots.Clear();

        // Resetting the cached endpoints makes the next SetLine redraw even with the same points.
        m_lastPoint1 = m_lastPoint2 = Vector3.zero;
    }

    private void SetDot(GameObject o, float sz, Color c)
    {
        o.transform.localScale = new Vector3(sz, sz, 1f);
        o.renderer.material.color = c;
    }

    public static Func<float, DotParam> DefaultLine(float minSize, float maxSize, Color c)
    {
        // For example, with maxSize 20 and minSize 4, d 0.5 gives size 10 and alpha 0.5. At d 0,
        // alpha is capped at 0.9.
        Func<float, DotParam> f = d => {
            float a = 1f - d;
            float newSize = maxSize * a;
            if (newSize < minSize) {
                newSize = minSize;
            }
            if (a > 0.9f) {
                a = 0.9f;
            }
            Color newColor = c;
            newColor.a = a;
            return new DotParam(){DotSize = newSize, DotColor = newColor};
        };
        return f;
    }

    private Vector3 m_lastPoint1 = Vector3.zero;
    private Vector3 m_lastPoint2 = Vector3.zero;
    public void SetLine(Vector3 pos1, Vector3 pos2, Func<float, DotParam> dotData)
    {
        // Identical endpoints skip the redraw and keep the current dots.
        if (m_lastPoint1 == pos1 && m_lastPoint2 == pos2)
        {
            return;
        }
        ClearLine();

        m_lastPoint1 = pos1;
        m_lastPoint2 = pos2;

        Vector3 direction   = pos2 - pos1;
        float   fullLength = direction.magnitude;


        Vector3 norm = direction.normalized;
        Vector3 currentPoint = pos1;
        float currentLen = 0;
        // A do-while places at least one dot, even when pos1 equals pos2, in which case the
        // fraction passed is 0.
        do
        {
            GameObject dotObj = GetDotObject();
            dotObj.transform.position = currentPoint;

            // The loop ends after the first dot at or past the end, so the last dot can overshoot
            // pos2. For example, length 30 with size 10 and spacing 5 puts dots at 0, 15 and 30.
            currentLen = (currentPoint - pos1).magnitude;
            DotParam dotParam = dotData(fullLength > 0 ? currentLen/fullLength : 0f);
            float size = dotParam.DotSize;
            // Sizes below 10 are raised to 10 whatever the DotParam says.
            if (size < 10f) {
                size = 10f;
            }
            SetDot(dotObj, size, dotParam.DotColor);

            // Each step is the dot size plus SpaceBetweenDots.
            currentPoint += norm * (size + SpaceBetweenDots);
        } while(currentLen < fullLength);
    }
}
