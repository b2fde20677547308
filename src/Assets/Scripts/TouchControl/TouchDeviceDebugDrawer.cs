/*
 * Overlays debug visuals for the touches held by MTInputState. OnGUI lists each touch's uid and
 * position in a box, and after the camera renders, each touch gets a marker with a crosshair. A
 * touch seen in its Began phase gets a TTEntry whose timer Update counts down. While that timer
 * runs, the marker is drawn larger and with more green, so fresh touches pulse briefly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static GEvents;

[RequireComponent(typeof(Camera))]
public class TouchDeviceDebugDrawer : MonoBehaviour
{
    private Material m_mtl;
    public float TouchVisTime = 0.085f;
    private List<TTEntry> m_touchTime = new List<TTEntry>();
    private MTInputState m_multiTouchInput;
    public bool DebugDrawEnabled = true;

    private void Awake()
    {
        m_mtl = new Material(Shader.Find("Shaders/AlphaBlendedColor"));
    }

    private void Start()
    {
        // Read in Start so the MTInputState instance has already set itself in Awake. If none
        // exists this stays null, and the touch list and markers are skipped.
        m_multiTouchInput = MTInputState.I;
    }

    private void OnGUI()
    {
        if (!DebugDrawEnabled)
            return;

        GUILayout.BeginArea(new Rect(10, 10, 200, Screen.height - 20));
        if (m_multiTouchInput != null)
        {
            m_multiTouchInput.Touches.ForEach(
                t => GUILayout.Box(string.Format("[{0}]:[{1}]", t.Uid, t.Position))
            );
        }
        GUILayout.EndArea();
    }

    private void Update()
    {
        // calc time
        var dt = Time.deltaTime;
        // Decrements each entry and, in the same pass, removes it once its time reaches zero.
        m_touchTime.RemoveAll(e =>
        {
            e.Time -= dt;
            return e.Time <= 0f;
        });
    }

    private void OnPostRender()
    {
        if (!DebugDrawEnabled)
            return;

        var drawTouchMarker = new Action<Vector2, TTEntry>((pos, tt) =>
        {
            var _c = Color.red;

            var size = 60f;

            if (tt != null)
            {
                // The fraction of the flash still left, 1 when the entry was just added. With
                // TouchVisTime 0.085 and 0.0425 left, the ratio is 0.5, the size 80 and green 0.5
                // on full red.
                var _div = tt.Time/TouchVisTime;
                var _s = _div*40f;

                _c.g = _div;
                size += _s;
            }

            DrawMarker(_c, pos, size, size);
            // The outer green square is 10 pixels larger than the inner one.
            DrawMarker(Color.green, pos, size+10f, size+10f);

            GL.Begin(GL.LINES);
            GL.Color(_c);
            GL.Vertex3(pos.x - size, pos.y, 0f);
            GL.Vertex3(pos.x + size, pos.y, 0f);
            GL.Vertex3(pos.x, pos.y + size, 0f);
            GL.Vertex3(pos.x, pos.y - size, 0f);
            GL.End();
        });

        if (m_mtl != null)
            m_mtl.SetPass(0);

        GL.PushMatrix();
        GL.LoadPixelMatrix();

        if (m_multiTouchInput != null)
        {
            m_multiTouchInput.Touches.ForEach(
                t =>
                {
                    if (t.Phase == MTInputState.TouchPhase.Began)
                    {
                        // An entry is added on each rendered frame that the touch stays in Began.
                        // Find below returns the oldest entry, which drives the animation.
                        m_touchTime.Add(new TTEntry()
                        {
                            TouchId = t.Uid,
                            Time = TouchVisTime
                        });
                    }
                    drawTouchMarker(t.Position, m_touchTime.Find(tt => tt.TouchId == t.Uid));
                }
            );
        }

        GL.PopMatrix();
    }

    public static void DrawMarker(Color c, Vector2 p, float w, float h)
    {
        float _mx1 = p.x - w / 2f;
        float _my1 = p.y - h / 2f;

        float _mx2 = p.x + w / 2f;
        float _my2 = p.y + h / 2f;

        GL.Begin(GL.LINES);
        GL.Color(c);

        GL.Vertex3(_mx2, _my2, 0);
        GL.Vertex3(_mx1, _my2, 0);

        GL.Vertex3(_mx1, _my2, 0);
        GL.Vertex3(_mx1, _my1, 0);

        GL.Vertex3(_mx1, _my1, 0);
        GL.Vertex3(_mx2, _my1, 0);

        GL.Vertex3(_mx2, _my1, 0);
        GL.Vertex3(_mx2, _my2, 0);

        GL.End();
    }

    private class TTEntry
    {
        public int TouchId;
        public float Time;
    }
}
