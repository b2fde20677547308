/*
 * Builds a jigsaw puzzle at Start. For each source transform in Pieces, a hidden temporary camera
 * renders the area around it, at a random rotation, into a temporary render texture. A PuzzlePiece
 * showing that texture is placed on a randomly chosen placeholder, and a PuzzleHole with the same
 * rotation and index is placed at the source position. Placeholder states record which piece sits
 * on which placeholder, and the public placeholder methods keep them up to date. When every hole
 * holds its matching piece, CheckPuzzle fades holes, pieces and markers and then raises
 * OnPuzzleDone. OnDestroy releases the render textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescription(Name = "Puzzle Pieces Game")]
public class PuzzlePiecesGame : ComponentBase
{
    public Material HoleMaterial;
    public Material PieceMaterial;
    public Material PlaceholderMaterial;
    public SoundSource2 SoundTakePieceFromPlaceholder;
    public SoundSource2 SoundTakePieceFromHole;
    public SoundSource2 SoundDropPiece;
    public SoundSource2 SoundPieceReturned;
    public SoundSource2 SoundInstallPieceGood;
    public SoundSource2 SoundInstallPieceWrong;
    public SoundSource2 SoundPuzzleDone;
    public GameObject[] HideObjects;

    public EventPoint OnPuzzleDone = new EventPoint();
    public List<Transform> Pieces = new List<Transform>();
    public List<Transform> Placeholders = new List<Transform>();
    /// <summary>
    /// Passed to Randomizer.CreateRandomGenerator, whose generator supplies the Z angles, in
    /// degrees, for pieces and snapshots.
    /// </summary>
    public List<float> AllowAngles = new List<float>();
    /// <summary>
    /// Used only to size the selection gizmo.
    /// </summary>
    public float Depth = 1500.0f;
    public TextureFormat PieceTextureFormat = TextureFormat.ARGB32;
    public RenderTextureFormat RTFormat;

    /// <summary>
    /// Holds every texture taken in Start so that OnDestroy can return them.
    /// </summary>
    List<RenderTexture> m_allPieceTextures = new List<RenderTexture>();

    class PlaceholderState
    {
        public Transform Placeholder;
        public PuzzlePiece Piece;
    }
    /// <summary>
    /// Holds one entry per placeholder; Piece stays null while that placeholder is free.
    /// </summary>
    List<PlaceholderState> m_placeholderStates;
    List<PuzzleHole> m_holes;

    /// <summary>
    /// Set in Awake, so if several instances exist, the last one to wake is the one returned.
    /// </summary>
    static PuzzlePiecesGame m_instance;
    bool m_isDone;

    void Awake()
    {
        m_instance = this;
    }

    public static PuzzlePiecesGame Instance { get { return m_instance; } }

    public Transform GetNearestFreePlaceholder(Vector3 position)
    {
        // The copy keeps Placeholders intact while occupied entries are removed.
        List<Transform> freePlaceholders = new List<Transform>(Placeholders);
        freePlaceholders.RemoveAll(p => GetPlaceholderState(p).Piece != null);
        var nearest = Utils.GetNearest(freePlaceholders, position);
        if (nearest == null)
        {
            throw new Exception("There is no free placeholders");
        }
        return nearest;
    }

    public void FreePlaceholder(PuzzlePiece piece)
    {
        // Finds the state by the piece it holds, so this throws if the piece is not on any
        // placeholder.
        GetPlaceholderState(piece).Piece = null;
    }

    public Transform OccupyFreePlaceholder(PuzzlePiece piece)
    {
        // Picks the free placeholder nearest the piece's current position, and throws when all are
        // taken.
        var p = GetNearestFreePlaceholder(piece.transform.position);
        SetPlaceholder(p, piece);
        return p;
    }

    public bool IsDone { get { return m_isDone; } }

    public void CheckPuzzle()
    {
        // Hole -> Piece
        foreach (var hole in m_holes)
        {
            var piece = hole.InstalledPiece;
            if (piece == null || piece.PieceIndex != hole.PieceIndex)
            {
                return;
            }
        }
        m_isDone = true;
        // The finish waits 0.75 s, then fades over hideTime and raises OnPuzzleDone another
        // hideTime later, about 1.5 s after the last correct piece.
        Utils.DoWithDelay(this, 0.75f, () =>
            {
                if (SoundPuzzleDone != null)
                {
                    SoundPuzzleDone.Play();
                }

                const float hideTime = 0.75f;
                m_holes.ForEach(h => h.Hide(hideTime));

                foreach (var i in FindObjectsOfType(typeof(PuzzlePiece)))
                {
                    var piece = (PuzzlePiece) i;
                    piece.Hide(hideTime);
                }

                if (PlaceholderMaterial != null)
                {
                    // Alpha runs from 1 to 0 over hideTime, and only placeholders with a renderer
                    // fade.
                    StartCoroutine(MotionHelper.ChangeLinear(1.0f, 0.0f, hideTime, null, (a) =>
                    {
                        Placeholders.ForEach(p =>
                        {
                            if (p.gameObject.renderer != null)
                                p.gameObject.renderer.material.color = p.gameObject.renderer.material.color.SetAlpha(a);
                        });
                    }));
                }
                
                Utils.DoWithDelay(this, hideTime, () => OnPuzzleDone.Raise(gameObject));
            }
        );
    }

    PlaceholderState GetPlaceholderState(Transform placeholder)
    {
        // Matches by reference and throws instead of returning null, so callers always get a
        // state.
        var state = m_placeholderStates.Find(p => p.Placeholder == placeholder);
        if (state == null)
        {
            throw new BrokenLogicException(Logs.Fmt("Placeholder state not found ({0})", placeholder));
        }
        return state;
    }

    PlaceholderState GetPlaceholderState(PuzzlePiece piece)
    {
        var state = m_placeholderStates.Find(p => p.Piece == piece);
        if (state == null)
        {
            throw new BrokenLogicException(Logs.Fmt("Placeholder state with piece not found ({0})", piece));
        }
        return state;
    }

    public void SetPlaceholder(Transform placeholder, PuzzlePiece piece)
    {
        var state = GetPlaceholderState(placeholder);
        // A null piece always succeeds and frees the placeholder; a real piece may only take a
        // free one.
        if (piece != null && state.Piece != null)
        {
            throw new BrokenLogicException(Logs.Fmt("Attempt to occur busy placeholder ({0}), by ({1})", placeholder, piece));
        }
        state.Piece = piece;
    }

    void CreatePlaceholderMarker(Transform placeholder)
    {
        if (PlaceholderMaterial == null)
        {
            return;
        }

        var target = placeholder.gameObject;
        var meshRenderer = target.GetOrAddComponent<MeshRenderer>();
        meshRenderer.material = PlaceholderMaterial;
        // Gives the placeholder a 25 by 25 plane so the marker material has something to draw on.
        target.GetOrAddComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(25, 25);
    }

    Material CreatePieceMaterialFromRT(Texture tex)
    {
        // Each piece gets its own copy of PieceMaterial, so setting its texture leaves the shared
        // material unchanged.
        var m = new Material(PieceMaterial);
        m.mainTexture = tex;
        return m;
    }

    void OnDestroy()
    {
        foreach (var RT in m_allPieceTextures)
        {
            // They came from GetTemporary, so they go back through ReleaseTemporary.
            RenderTexture.ReleaseTemporary(RT);
        }
        Debug.Log("All temporary render textures are freed.");
    }

    void Start()
    {
        // Null entries are dropped before the states are built and the counts compared.
        Placeholders.RemoveAll(t => t == null);
        Pieces.RemoveAll(t => t == null);

        m_placeholderStates = Placeholders.Map(p =>
            {
                var state = new PlaceholderState();
                state.Placeholder = p;
                return state;
            });

        // Each piece needs its own starting placeholder; with too few, setup stops here after the
        // states exist but before any piece or hole is made.
        if (Placeholders.Count < Pieces.Count)
        {
            Debug.LogError(Logs.Fmt("Not enough Placeholders ({0}) to place all puzzle pices ({1})", Placeholders.Count, Pieces.Count));
            return;
        }
        
        // Make state before puzzle start
        foreach (GameObject o in HideObjects)
        {
            foreach (Renderer renderer in o.GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = false;
            }
        }
        
        // The hole texture's size sets the size of every piece's render texture.
        var holeTex = HoleMaterial.mainTexture;

        var tempCameraObj = new GameObject("Temp Camera", typeof(Camera));
        var tempCamera = tempCameraObj.camera;

        // Copies the main camera's settings, then clears to solid red, drops the Fader layer and
        // stays inactive, so it draws only on the explicit Render call.
        tempCamera.CopyFrom(Camera.main);
        int RTWidth = holeTex.width;
        int RTHeight = holeTex.height;
        // Stored so the previously active render texture can be restored after all snapshots.
        var currRT = RenderTexture.active;
        tempCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Fader")); // except layer
        tempCamera.backgroundColor = Color.red;
        tempCamera.depth = -2;
        tempCamera.clearFlags = CameraClearFlags.SolidColor;
        tempCameraObj.SetActive(false);

        var rotations = new List<Quaternion>();
        var nextLocalAngle = Randomizer.CreateRandomGenerator(AllowAngles);
        var orgHoleMaterial = new Material(HoleMaterial);
        orgHoleMaterial.mainTexture = holeTex;

        int index = 0;
        // These indices choose each piece's starting placeholder.
        int[] indices = Randomizer.RandomizedIndices(Placeholders.Count);

        foreach (var t in Pieces)
        {
            var pieceGo = new GameObject(Logs.Fmt("Piece ({0})", t.name), typeof(PuzzlePiece));
            var placeholder = Placeholders[indices[index]];
            pieceGo.transform.parent = transform;
            // The piece sits 5 units lower on Z than its placeholder.
            pieceGo.transform.position = placeholder.position - new Vector3(0, 0, 5.0f);
            // The piece's displayed rotation and its snapshot rotation below are drawn separately
            // from the generator.
            pieceGo.transform.rotation = Quaternion.Euler(0, 0, nextLocalAngle());

            var rotation = Quaternion.Euler(0, 0, nextLocalAngle());
            rotations.Add(rotation);

            // The camera centres on the source's X and Y but keeps its copied Z, turned to the
            // snapshot rotation.
            tempCameraObj.transform.position = new Vector3(t.position.x, t.position.y, tempCameraObj.transform.position.z);
            tempCameraObj.transform.rotation = rotation;

            var RT = RenderTexture.GetTemporary(RTWidth, RTHeight, 0, RTFormat);
            m_allPieceTextures.Add(RT);

            tempCamera.targetTexture = RT;
            // For an orthographic camera, the size is half the view height, so a 128-pixel-tall
            // texture gives size 64 and one pixel per world unit; an odd height is rounded down by
            // integer division.
            tempCamera.orthographicSize = RT.height/2;
            RenderTexture.active = RT;
            tempCameraObj.camera.Render(); // rotate and take snapshot

            // The hole built below from the same transform gets the same index, and CheckPuzzle
            // compares the two.
            pieceGo.GetComponent<PuzzlePiece>().SetElement(index, CreatePieceMaterialFromRT(RT));
            SetPlaceholder(placeholder, pieceGo.GetComponent<PuzzlePiece>());
            CreatePlaceholderMarker(placeholder);

            ++index;
        }

        GameObject.Destroy(tempCameraObj);

        index = 0;
        m_holes = new List<PuzzleHole>();
        // Holes are built in the same Pieces order, so rotations[index] is the angle the matching
        // snapshot was taken at.
        Pieces.ForEach(t =>
        {
            var holeGo = new GameObject(Logs.Fmt("Hole ({0})", t.name), typeof(PuzzleHole));

            var hole = holeGo.GetComponent<PuzzleHole>();
            m_holes.Add(hole);
            hole.SetElement(index, HoleMaterial);

            holeGo.transform.parent = transform;
            holeGo.transform.position = t.position;
            holeGo.transform.rotation = rotations[index++];
        });

        RenderTexture.active = currRT;

        // Restore state after puzzle start
        foreach (GameObject o in HideObjects)
        {
            foreach (Renderer renderer in o.GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = true;
            }
        }
    }

    void OnDrawGizmos()
    {
        if (HoleMaterial == null || HoleMaterial.mainTexture == null)
        {
            return;
        }

        var tex = HoleMaterial.mainTexture;

        Gizmos.color = Color.magenta;
        // Magenta boxes show each piece area at the hole texture's pixel size, and green spheres
        // mark the placeholders.
        Pieces.ForEach(t => { if (t != null) Gizmos.DrawWireCube(t.position, new Vector3(tex.width, tex.height, 1)); });

        Gizmos.color = Color.green;
        Placeholders.ForEach(t => { if (t != null ) Gizmos.DrawWireSphere(t.position, 25); });
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // The box is centred on this object, reaches Depth along Z and is sized to the current
        // screen in pixels.
        Gizmos.DrawWireCube(transform.position + new Vector3(0, 0, Depth/2), new Vector3(Screen.width, Screen.height, Depth));
    }
}
