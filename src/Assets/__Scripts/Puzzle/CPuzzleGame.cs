/*
 * Builds a tile-swap puzzle out of the scene itself. Start renders the area in front of the
 * component to a texture with HideObjects hidden, and GenerateObjects cuts that image into a grid
 * of PuzzleCell tiles and shuffles their positions. Each cell's CellIndex holds the slot it
 * currently occupies, while m_correctArray keeps the cells in home order, so the puzzle is solved
 * when every array index equals its cell's CellIndex. PuzzleCell raises the swap events; the
 * handlers here play sounds and check for a solution after each swap, then fade the cells out and
 * raise PuzzleDone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

[RequireComponent(typeof(AutoSubscriber))]
public class CPuzzleGame : ComponentBase
{
    public class CellSwapped : GEvents.ActionEvent<CellSwapped>
    {
        public PuzzleCell Cell1;
        public PuzzleCell Cell2;
    }

    public class BeginCellSwap : GEvents.ActionEvent<BeginCellSwap>
    {
        public PuzzleCell Cell1;
        public PuzzleCell Cell2;
    }

    public class NotifyCellPicked : GEvents.ActionEvent<NotifyCellPicked>
    {
        public PuzzleCell Cell;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class PuzzleInitialized : GEvents.ActionEvent<PuzzleInitialized>
    {
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class PuzzleDone : GEvents.ActionEvent<PuzzleDone>
    {
    }

    public GameObject[] HideObjects;

    public float CellWidth = 250;
    public float CellHeight = 250;
    public int CellsXCount = 4;
    public int CellsYCount = 2;
    public float Depth = 1500;
    public float FadeoutTime = 1;
    public Material CellMaterial;
    public Material BackMaterial;
    public SoundSource2 CellPickedSound;
    public SoundSource2 CellSwappedSound;
    public SoundSource2 PuzzleDoneSound;

    public EventPoint OnCellSwapped = new EventPoint();
    public EventPoint OnPuzzleDone = new EventPoint();


    GameObject m_backOfPuzzle;

    Texture2D m_texture;

    /// <summary>
    /// Cells in home order: entry k is the cell whose texture piece belongs in slot k; entries
    /// never move, only their CellIndex changes.
    /// </summary>
    PuzzleCell[] m_correctArray; 


    void Start()
    {
        // A temporary orthographic camera at this object's position captures the scene up to Depth
        // units away.
        var camObj = new GameObject("Temp Camera", typeof(Camera));
        var cam = camObj.camera;
        cam.orthographic = true;
        cam.nearClipPlane = 0.25f;
        cam.farClipPlane = Depth;
        cam.transform.position = transform.position;

        // Texture size equals the grid size in world units; for example, 4 x 250 by 2 x 250 gives
        // 1000x500.
        var intWidth = Mathf.CeilToInt(CellWidth * CellsXCount);
        var intHeight = Mathf.CeilToInt(CellHeight * CellsYCount);
        var renderTexture = RenderTexture.GetTemporary(intWidth, intHeight, 1, RenderTextureFormat.Default);
        cam.targetTexture = renderTexture;
        // Using half the texture height as the orthographic size maps one world unit to one pixel,
        // so the captured area matches the grid's world size.
        cam.orthographicSize = renderTexture.height/2;

        // HideObjects renderers are off only for the single Render call, which keeps them out of
        // the captured image.
        foreach (var obj in HideObjects)
            foreach (var rend in obj.GetComponentsInChildren<Renderer>())
                rend.enabled = false;

        cam.Render();

        m_texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        // ReadPixels reads from the active render texture, so this one is made active and the
        // previous one is restored afterwards.
        RenderTexture savedRT = RenderTexture.active;
        RenderTexture.active = renderTexture;
        m_texture.ReadPixels(new Rect(0, 0, intWidth, intHeight), 0, 0);
        m_texture.Apply();
        RenderTexture.active = savedRT;

        foreach (var obj in HideObjects)
            foreach (var rend in obj.GetComponentsInChildren<Renderer>())
                rend.enabled = true;

        // The camera and the temporary render texture are needed only for the capture; m_texture
        // keeps the pixels.
        Destroy(camObj);
        RenderTexture.ReleaseTemporary(renderTexture);

        // PuzzleInitialized is raised only after the cells exist.
        GenerateObjects();
        GEvents.ActionEvent<PuzzleInitialized>.Call();
    }

    void GenerateObjects()
    {
        // The backing plane covers the whole grid and sits at z 1, behind cells placed at z 0.
        m_backOfPuzzle = new GameObject("Back Of Puzzle", typeof(MeshRenderer), typeof(MeshFilter));
        m_backOfPuzzle.transform.position = new Vector3(transform.position.x, transform.position.y, 1);
        m_backOfPuzzle.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(CellsXCount * CellWidth, CellsYCount * CellHeight);
        m_backOfPuzzle.renderer.sharedMaterial = BackMaterial;

        // One mesh is shared by all cells; the per-cell differences live in their materials.
        var mesh = GeomUtils.CreatePlaneMesh(CellWidth, CellHeight);
        mesh.uv2 = mesh.uv1;

        // Centre of the bottom-left cell: with 4 columns of 250, the first x is the centre minus
        // 375, which gives centres at -375, -125, 125 and 375 relative to it.
        float x = transform.position.x - (CellsXCount - 1)*CellWidth/2;
        float y = transform.position.y - (CellsYCount - 1)*CellHeight/2;

        m_correctArray = new PuzzleCell[CellsXCount*CellsYCount];
        var correctPos = new Vector3[m_correctArray.Length];

        for (var j = 0; j < CellsYCount; j++)
        {
            float rx = x;
            for (var i = 0; i < CellsXCount; i++)
            {
                var obj = new GameObject(string.Format("Cell {0}-{1}", i, j), typeof(MeshRenderer), typeof (MeshFilter), typeof (BoxCollider), typeof (PuzzleCell));
                obj.transform.position = new Vector3(rx, y, 0);
                obj.GetComponent<MeshFilter>().sharedMesh = mesh;
                obj.GetComponent<BoxCollider>().size = new Vector3(CellWidth, CellHeight, 1);
                var cell = obj.GetComponent<PuzzleCell>();
                // Row-major index counted from the bottom row up; for example, column 2 of row 1
                // in a 4-wide grid is 6. At this point it is the cell's home slot.
                cell.CellIndex = j*CellsXCount + i;
                m_correctArray[cell.CellIndex] = cell;

                correctPos[cell.CellIndex] = obj.transform.position;

                // Each cell gets its own material showing one tile of the texture; for column 2,
                // row 1 of a 4x2 grid that is scale (0.25, 0.5) and offset (0.5, 0.5).
                var mat = new Material(CellMaterial);
                mat.SetTexture("_MainTex", m_texture);
                var scaleX = 1.0f/CellsXCount;
                var scaleY = 1.0f/CellsYCount;
                mat.SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
                mat.SetTextureOffset("_MainTex", new Vector2(scaleX*i, scaleY*j));
                obj.renderer.material = mat;
                rx += CellWidth;
            }

            y += CellHeight;
        }

        // Shuffle: the cell whose home is i moves to slot destIndices[i], and its CellIndex is set
        // to that slot.
        var destIndices = RandomizeCells(m_correctArray.Length);
        for (int i = 0; i < m_correctArray.Length; i++)
        {
            var cell = m_correctArray[i];
            var destIndex = destIndices[i];
            cell.CellIndex = destIndex;
            cell.transform.position = correctPos[destIndex];
        }
    }

    /// <summary>
    /// Builds a permutation of 0..count-1 entry by entry. Each entry makes up to five random picks
    /// that avoid its own index and indices already used; if all five miss, it takes the lowest
    /// unused index, which may be its own. No index is used twice, so the result is always a
    /// permutation.
    /// </summary>
    static int[] RandomizeCells(int count)
    {
        var res = new int[count];
        var used = new System.Collections.Generic.List<int>();

        var maxAttemptsCount = 5;

        Func<int> getAnyUnusedIndex = () =>
        {
            int ret;
            for (ret = 0; ret < count; ret++)
                if (!used.Contains(ret)) break;

            return ret;
        };

        Func<int, int> fillPiece = (id) =>
        {
            var left = maxAttemptsCount;
            int index;
            bool ok = false;
            do
            {
                index = UnityEngine.Random.Range(0, count);
                if (index == id || used.Contains(index))
                    left--;
                else ok = true;
            } while (left > 0 && !ok);

            if (!ok)
            {
                index = getAnyUnusedIndex();
            }

            used.Add(index);
            return index;
        };

        for (int i = 0; i < res.Length; i++)
        {
            res[i] = fillPiece(i);
        }

        return res;
    }

    /// <summary>
    /// Draws the capture volume: the grid's width and height, Depth deep from this object's
    /// position.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position + new Vector3(0, 0, Depth / 2),
            new Vector3(CellWidth * CellsXCount, CellHeight * CellsYCount, Depth));
    }

    /// <summary>
    /// Hides the backing plane and fades every cell's alpha linearly to zero over FadeoutTime; for
    /// example, 1 s with 0.25 s frames gives 0.75, 0.5, 0.25 and 0. The loop runs for at least one
    /// frame, and the done notifications are raised only after it ends.
    /// </summary>
    IEnumerator Finalize_Routine()
    {
        PuzzleDoneSound.Play();

        m_backOfPuzzle.SetActive(false);
        var left = FadeoutTime;

        do
        {
            left -= Time.deltaTime;
            if (left < 0) left = 0;

            var alpha = left/FadeoutTime;
            foreach (var cell in m_correctArray)
            {
                var color = cell.renderer.material.color;
                color.a = alpha;
                cell.renderer.material.color = color;
            }

            yield return null;
        }
        while (left > 0);

        OnPuzzleDone.Raise(gameObject);
        GEvents.ActionEvent<PuzzleDone>.Call();
    }

    #region Event Handlers

    [GEvents.EventHandler]
    void HandleCellSwapped(CellSwapped ev)
    {
        OnCellSwapped.Raise(gameObject);

        // The puzzle is solved when every cell's current slot equals its home slot; the first
        // mismatch stops the scan.
        var misplaced = false;
        for (int i = 0; i < m_correctArray.Length; i++)
        {
            if (m_correctArray[i].CellIndex != i)
            {
                misplaced = true;
                break;
            }
        }
        if (!misplaced)
            StartCoroutine(Finalize_Routine());
    }

    [GEvents.EventHandler]
    void HandleNotifyCellPicked(NotifyCellPicked ev)
    {
        CellPickedSound.Play();
    }

    [GEvents.EventHandler]
    void HandleBeginCellSwap(BeginCellSwap ev)
    {
        CellSwappedSound.Play();
    }

    #endregion
}
