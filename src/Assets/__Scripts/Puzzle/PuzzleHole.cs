/*
 * A drop slot for puzzle pieces that remembers the piece currently in it. Dropping a piece sends
 * any previous occupant back to a placeholder, counts progress when the piece's index matches the
 * hole's, and asks PuzzlePiecesGame to recheck the puzzle. DropPiece undoes that progress count
 * when a matching piece leaves.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(BoxCollider))]
public class PuzzleHole : MonoBehaviour, IDragDestination
{
    public int PieceIndex;

    PuzzlePiece m_piece;

    bool IDragDestination.AcceptDrag(IDragSource source)
    {
        return (source is PuzzlePiece);
    }

    bool IDragDestination.PerformDrag(IDragSource source)
    {
        var piece = source as PuzzlePiece;
        if (piece == null)
            return false;

        // LeaveHole calls DropPiece on this hole while m_piece still holds the old piece, so any
        // progress removal applies to the old piece.
        if (m_piece != null)
            m_piece.LeaveHole();
        m_piece = piece;
        if (piece.PieceIndex == PieceIndex)
            GEvents.ActionEvent<ProgressTextHelper.ProgressAdd>.Call();

        PuzzlePiecesGame.Instance.CheckPuzzle();
        return true;
    }

    public PuzzlePiece InstalledPiece
    {
        get { return m_piece; }
    }

    public void SetElement(int index, Material mtl)
    {
        PieceIndex = index;

        var tex = mtl.mainTexture;
        // Mesh and collider are sized in world units equal to the texture's pixel size; for
        // example, a 128x64 texture gives a 128x64 plane.
        gameObject.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(tex.width, tex.height);

        renderer.material = mtl;
        renderer.material.mainTexture = tex;

        var collider = (BoxCollider) gameObject.collider;
        collider.size = new Vector3(tex.width, tex.height, 1);
    }

    public void DropPiece()
    {
        if (m_piece != null && m_piece.PieceIndex == PieceIndex)
            GEvents.ActionEvent<ProgressTextHelper.ProgressRemove>.Call();
        m_piece = null;
    }

    public void Hide(float time)
    {
        // Fades alpha from 1 to 0 over the given number of seconds.
        StartCoroutine(MotionHelper.ChangeLinear(1.0f, 0.0f, time, null, (a) =>
        {
            renderer.material.color = Utils.SetAlpha(renderer.material.color, a); 
        }));
    }
}
