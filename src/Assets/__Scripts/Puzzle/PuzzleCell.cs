/*
 * A puzzle tile that is both a drag source and a drop target. Dropping one cell on another swaps
 * their CellIndex values and home positions, tweens both to their new homes, and raises
 * CellSwapped once both moves finish so CPuzzleGame can check for completion. A stopped drag just
 * tweens the cell back home. The home position is captured in Start, which runs after CPuzzleGame
 * has placed the shuffled cell.
 */
using UnityEngine;

public class PuzzleCell : MonoBehaviour, IDragDestination, IDragSource
{
    public int CellIndex;

    Vector3 m_bindPosition;

    IDragSource IDragSource.StartDrag()
    {
        return this;
    }

    void IDragSource.DragPerformed(IDragDestination dst)
    { }

    void IDragSource.DragStopped()
    {
        MoveToBindPos(() => { });
    }

    bool IDragDestination.AcceptDrag(IDragSource source)
    {
        return source is PuzzleCell;
    }

    bool IDragDestination.PerformDrag(IDragSource source)
    {
        PuzzleCell otherCell = source as PuzzleCell;

        // перемена местами ячеек
        var ind = otherCell.CellIndex;
        otherCell.CellIndex = CellIndex;
        CellIndex = ind;

        var bp = otherCell.m_bindPosition;
        otherCell.m_bindPosition = m_bindPosition;
        m_bindPosition = bp;

        // Counts the two tweens; each completion decrements it through iTweenDone, and only the
        // second completion raises CellSwapped.
        var counter = 2;
        System.Action onFinished;

        GEvents.ActionEvent<CPuzzleGame.BeginCellSwap>.Call(
            new CPuzzleGame.BeginCellSwap() {Cell1 = otherCell, Cell2 = this});

        onFinished = () =>
        {
            if (--counter == 0)
            {
                GEvents.ActionEvent<CPuzzleGame.CellSwapped>.Call(
                    new CPuzzleGame.CellSwapped() {Cell1 = otherCell, Cell2 = this});
            }
        };

        otherCell.MoveToBindPos(onFinished);
        MoveToBindPos(onFinished);

        return true;
    }

    protected Vector3 BindPosition
    {
        get { return m_bindPosition; }
    }

	// Use this for initialization
	void Start () 
    {
        m_bindPosition = transform.position;
	}

    void Touched()
    {
        GEvents.ActionEvent<CPuzzleGame.NotifyCellPicked>.Call(
            new CPuzzleGame.NotifyCellPicked() { Cell = this });
    }

    void MoveToBindPos(System.Action callback)
    {
        // iTween calls iTweenDone on this object, with the callback as its parameter, when the
        // half-second move ends.
        iTween.MoveTo(gameObject, Utils.Hash("position", m_bindPosition, "time", 0.5f,
            "oncomplete", "iTweenDone", "oncompletetarget", gameObject, "oncompleteparams", callback));
    }

    void iTweenDone(System.Action callback)
    {
        callback.Invoke();
    }
}
