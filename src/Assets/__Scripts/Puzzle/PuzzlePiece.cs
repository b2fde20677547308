/*
 * A draggable puzzle piece that moves between placeholders held by PuzzlePiecesGame and PuzzleHole
 * slots. Picking it up either frees its placeholder or leaves its hole, which undoes progress and
 * turns the piece to a different allowed angle. A successful drop links it to the hole, tweens it
 * into place and aligns its rotation, and a stopped drag sends it to a free placeholder. Sounds
 * and teller icons report each step, and null sound fields are skipped.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PuzzlePiece : MonoBehaviour, IDragSource
{
    PuzzleHole m_hole;

    public int PieceIndex;

    IDragSource IDragSource.StartDrag()
    {
        var pg = PuzzlePiecesGame.Instance;

        // Once the game is done, no piece can be picked up.
        if (pg.IsDone)
            return null;

        if (m_hole == null)
        {
            if(pg.SoundTakePieceFromPlaceholder != null)
                pg.SoundTakePieceFromPlaceholder.Play();

            PuzzlePiecesGame.Instance.FreePlaceholder(this);
        }
        else
        {
            if(pg.SoundTakePieceFromHole != null)
                pg.SoundTakePieceFromHole.Play();

            m_hole.DropPiece();
            m_hole = null;
        
            ReRotate();
        }

        return this;
    }

    void IDragSource.DragPerformed(IDragDestination dst)
    {
        var hole = dst as PuzzleHole;
        m_hole = hole;

        // Captured before the tween so the completion callback reports whether the piece matched
        // the hole it was dropped on.
        var correctColor = hole.PieceIndex == PieceIndex; //make sure hole color and our color are the same

        // Stops one unit toward negative z from the hole, moving at speed 200; on arrival it plays
        // the good or wrong sound, shows the icon half a second later, and punches its scale.
        Singleton<iTweenGlobal>.Instance.MoveTo(gameObject, hole.transform.position - new Vector3(0, 0, 1), new TweenData()
        {
            Easy = iTween.EaseType.easeOutCubic,
            Speed = 200
        }, () => {
            var pg = PuzzlePiecesGame.Instance;
            if (correctColor)
            {
                if(pg.SoundInstallPieceGood != null)
                    pg.SoundInstallPieceGood.Play();
                Utils.DoWithDelay(this, 0.5f, () => { TellerIcon.IconAction.Good(); });
            }
            else
            {
                if(pg.SoundInstallPieceWrong != null)
                    pg.SoundInstallPieceWrong.Play();
                Utils.DoWithDelay(this, 0.5f, () => { TellerIcon.IconAction.Wrong(); });
            }

            Singleton<iTweenGlobal>.Instance.PunchScale(gameObject, 0.25f, new TweenData() { Time = 0.7f }, null);
        });

        var r = hole.transform.rotation.eulerAngles;
        Singleton<iTweenGlobal>.Instance.RotateTo(gameObject, r, new TweenData() { Time = 0.25f }, () => { });
    }

    void IDragSource.DragStopped()
    {
        var pg = PuzzlePiecesGame.Instance;
        if(pg.SoundDropPiece != null)
            pg.SoundDropPiece.Play();
        OccupyPlaceholder();
    }

    void OnRelocated()
    { }

    void Start()
    {
        OnRelocated();
    }

    public void SetElement(int index, Material mtl)
    {
        PieceIndex = index;

        var mesh = GeomUtils.CreatePlaneMesh(mtl.mainTexture.width, mtl.mainTexture.height);
        gameObject.GetComponent<MeshFilter>().mesh = mesh;

        renderer.material = mtl;
        var collider = (BoxCollider) gameObject.collider;
        collider.size = new Vector3(mtl.mainTexture.width, mtl.mainTexture.height, 1);
    }

    void ReRotate()
    {
        float angle = 0;

        var curAngle = transform.rotation.eulerAngles.z;
        // If every allowed angle is within 0.1 degree of the current one (an empty list included),
        // no different angle exists, so the piece keeps its rotation; for example, AllowAngles {0,
        // 90} at 90 keeps choosing until it gets 0.
        if (PuzzlePiecesGame.Instance.AllowAngles.TrueForAll(a => Mathf.Abs(a - curAngle) < 0.1f))
            return; // no other angle to turn to
            
        do
        {
            angle = Randomizer.ChooseAny(PuzzlePiecesGame.Instance.AllowAngles);
        }
        while (Mathf.Abs(angle - curAngle) < 0.1f);

        Singleton<iTweenGlobal>.Instance.RotateTo(gameObject, new Vector3(0, 0, angle), new TweenData() { Time = 0.25f }, null);
    }

    /// <summary>
    /// Called by a hole when another piece is dropped into it: releases the hole, returns this
    /// piece to a free placeholder and turns it.
    /// </summary>
    public void LeaveHole()
    {
        m_hole.DropPiece();
        m_hole = null;

        OccupyPlaceholder();
        ReRotate();
    }

    void OccupyPlaceholder()
    {
        // The game hands out a free placeholder transform, and the piece parks five units toward
        // negative z from it.
        var placeholder = PuzzlePiecesGame.Instance.OccupyFreePlaceholder(this);

        Singleton<iTweenGlobal>.Instance.MoveTo(gameObject, placeholder.position - new Vector3(0, 0, 5), new TweenData() 
        { 
            Easy = iTween.EaseType.easeOutCubic,
            Time = 0.5f
        }, () =>
        {
            var pg = PuzzlePiecesGame.Instance;
            if (pg.SoundPieceReturned != null)
                pg.SoundPieceReturned.Play();
        });
    }

    public void Hide(float time)
    {
        StartCoroutine(MotionHelper.ChangeLinear(1.0f, 0.0f, time, null, (a) =>
        {
            renderer.material.color = Utils.SetAlpha(renderer.material.color, a); 
        }));
    }
}
