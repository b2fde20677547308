/*
 * Draws debug overlays after the camera renders: axes through the screen centre, a grid moved by
 * the latest matrix from MTBehaviour.TransformUpdated, and a marker with a crosshair for each
 * active touch. HandleTransformUpdated stores that matrix, shifted to the screen centre, in
 * m_transform. OnPostRender reads it every frame and draws everything with the GL immediate-mode
 * API in pixel coordinates.
 */
using UnityEngine;
using System;
using static GEvents;

// simple component for 2D multi-touch debug draw
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(AutoSubscriber))]
public class MTBehaviourDebugDrawer : MonoBehaviour
{
    private Material m_mtl;
    public bool DebugDrawEnabled = true;
    public Vector2 RectSize = new Vector2(400f, 400f);

    /// <summary>
    /// Starts as identity, so until the first TransformUpdated arrives the grid is drawn unrotated
    /// and unscaled around the pixel origin.
    /// </summary>
    private Matrix4x4 m_transform = Matrix4x4.identity;

    [EventHandler]
    private void HandleTransformUpdated(MTBehaviour.TransformUpdated ev)
    {
        // Left-multiplying by a translation to the screen centre moves the event's origin to the
        // middle of the screen, e.g. (960, 540) on a 1920x1080 screen.
        var screenarea = Matrix4x4.TRS(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), Quaternion.identity, Vector3.one);
        m_transform = screenarea * ev.CurrentMatrix;
    }

    private void Awake()
    {
        m_mtl = new Material(Shader.Find("Shaders/AlphaBlendedColor"));
    }

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10, 10, 200, Screen.height - 20));
        GUILayout.EndArea();
    }

    private void OnPostRender()
    {
        if (!DebugDrawEnabled)
            return;

        // Binds the material's first pass for all the GL lines drawn below.
        m_mtl.SetPass(0);

        // The axes are drawn in plain pixel space. PushMatrix saves that matrix so PopMatrix can
        // undo m_transform before the touch markers are drawn, because those use the pixel
        // positions from Input.touches.
        GL.LoadPixelMatrix();
        GL.PushMatrix();

        DrawWorldAxis();
        GL.MultMatrix(m_transform);

        DrawTransformedGrid();

        GL.PopMatrix();

        Color[] touchColors = new[]
        {
            Color.red,
            Color.green,
            Color.blue
        };

        int _tci = 0;
        foreach (var touch in Input.touches)
        {
            // The first touch is red and the second green; the third and every later touch reuse
            // the last colour, blue.
            var _c = _tci <= touchColors.Length - 1 ? touchColors[_tci] : touchColors[touchColors.Length - 1];
            _tci++;

            // Draws an inner 60-pixel square and a 70-pixel square at 70% brightness around it.
            // The cross arms reach 60 pixels each way, past the squares' half-widths of 30 and 35.
            DrawMarker(_c, touch.position, 60f, 60f);
            DrawMarker(_c * 0.7f, touch.position, 70f, 70f);

            var size = 60f;
            GL.Begin(GL.LINES);
            GL.Color(_c);
            GL.Vertex3(touch.position.x - size, touch.position.y, 0f);
            GL.Vertex3(touch.position.x + size, touch.position.y, 0f);
            GL.Vertex3(touch.position.x, touch.position.y + size, 0f);
            GL.Vertex3(touch.position.x, touch.position.y - size, 0f);
            GL.End();
        }
    }

    public static void DrawWorldAxis()
    {
        GL.Color(Color.white);
        GL.Begin(GL.LINES);
        GL.Vertex3(Screen.width / 2f, 0f, 0f);
        GL.Vertex3(Screen.width / 2f, Screen.height, 0f);
        GL.Vertex3(0f, Screen.height / 2, 0f);
        GL.Vertex3(Screen.width, Screen.height / 2, 0f);
        GL.End();
    }

    /// <summary>
    /// Outlines an axis-aligned rectangle centred on p, with full width w and height h, as four
    /// separate line segments.
    /// </summary>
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

    /// <summary>
    /// The grid is centred on the origin of the current GL matrix. With RectSize 400 and cnt 6 the
    /// step is 66.7, so lines fall at -200, -133.3, -66.7, 0, 66.7 and 133.3 on each axis, each
    /// overhanging by 10. The edge at +200 comes from the DrawMarker outline at the end.
    /// </summary>
    public void DrawTransformedGrid()
    {
        var w = RectSize.x;
        var h = RectSize.y;
        var cnt = 6;
        var cx = -w / 2;
        var cy = -h / 2;
        var stx = w / cnt;
        var sty = h / cnt;

        GL.Begin(GL.LINES);
        GL.Color(Color.green * 0.5f);
        for (var i = 0; i < cnt; i++)
        {
            GL.Vertex3(cx, -h / 2 - 10, 0f);
            GL.Vertex3(cx, h / 2 + 10, 0f);
            GL.Vertex3(-w / 2 - 10, cy, 0f);
            GL.Vertex3(w / 2 + 10, cy, 0f);
            cx += stx;
            cy += sty;
        }
        GL.End();

        DrawMarker(Color.green, Vector2.zero, w, h);
    }

    /// <summary>
    /// Outlines r starting from its (x, y) corner, not from its centre.
    /// </summary>
    private static void DrawRect(Rect r, Color c)
    {
        GL.Begin(GL.LINES);
        GL.Color(c);
        GL.Vertex3(r.x, r.y, 0);
        GL.Vertex3(r.x + r.width, r.y, 0);

        GL.Vertex3(r.x + r.width, r.y, 0);
        GL.Vertex3(r.x + r.width, r.y + r.height, 0);

        GL.Vertex3(r.x + r.width, r.y + r.height, 0);
        GL.Vertex3(r.x, r.y + r.height, 0);

        GL.Vertex3(r.x, r.y + r.height, 0);
        GL.Vertex3(r.x, r.y, 0);

        GL.End();
    }

    /// <summary>
    /// Acts only when there are exactly two touches, but reads just the first. It draws the touch's
    /// previous direction (position minus this frame's delta) as a 150-long blue ray and its
    /// current direction as a 100-long red ray, both from the pixel origin.
    /// </summary>
    private static void DrawAngle()
    {
        if (Input.touchCount != 2)
            return;


        var _pd = Input.touches[0].position - Input.touches[0].deltaPosition;

        var start = _pd.normalized;
        var end = Input.touches[0].position.normalized;

        GL.Begin(GL.LINES);

        GL.Color(Color.blue);
        GL.Vertex3(0f, 0f, 0f);
        GL.Vertex(start * 150f);

        GL.Color(Color.red);
        GL.Vertex3(0f, 0f, 0f);
        GL.Vertex(end * 100f);

        GL.End();
    }
}
