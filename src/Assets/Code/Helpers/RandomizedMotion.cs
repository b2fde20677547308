/*
 * Wanders the object endlessly between random points. GetSpaceProvider yields a discrete space,
 * whose cells are generated once and cached. An optional filter supplies closed regions, and cells
 * overlapping those regions are excluded. Each step picks a random remaining cell and a random
 * point inside it, then moves there with a linear iTween at speed 200. The tween's completion
 * callback, MoveDone, starts the next step. When no cell remains, the target is the current
 * position, so the object stays put but keeps re-checking on every completion.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomizedMotion : MonoBehaviour 
{
    public GameObject SpaceProvider = null;
    public GameObject SpaceFilter = null;

    /// <summary>
    /// The start and target points of the current leg. They are kept for the yellow gizmo line.
    /// </summary>
    Vector2 m_lastPoint = Vector3.zero;
    Vector2 m_targetPoint = Vector3.zero;

    List<Rect> m_spaceCells = null;

	void Start() { MoveToNextPoint(); }

    IDiscreteSpaceProvider GetSpaceProvider()
    {
        // Falls back to this object when no SpaceProvider is assigned. The result may be null,
        // which callers check.
        return (SpaceProvider == null ? base.gameObject : SpaceProvider).GetInterface<IDiscreteSpaceProvider>();
    }

    IRegionsProvider GetSpaceFilter()
    {
        return (SpaceFilter == null ? base.gameObject : SpaceFilter).GetInterface<IRegionsProvider>();
    }

    List<Rect> GetSpaceCells()
    {
        // Cells are built lazily on first use and never rebuilt, so later changes to the
        // provider's space are not picked up. With no provider, the cache is an empty list.
        if (m_spaceCells == null)
        {
            var spaceProvider = GetSpaceProvider();

            m_spaceCells = spaceProvider == null ? new List<Rect>() :
                DiscreteSpaceUtils.GenerateCells<Rect>(spaceProvider.GetSpace(),
                                                       (r) => { return r; });
        }

        return m_spaceCells;
    }

    /// <summary>
    /// Splits the top layer of the stack in place. Cells matching filter are removed from that list
    /// and pushed as a new top layer. For example, with a top layer [A, B, C] where only B matches,
    /// the top becomes [A, C] and [B] is pushed above it. Nothing is pushed when no cell matches.
    /// </summary>
    static void RebuildPriorityCellsStack(Stack<List<Rect>> cellsStack, System.Predicate<Rect> filter)
    {
        var allCells = cellsStack.Peek();
        var filteredCells = new List<Rect>();
        allCells.RemoveAll(r =>
        {
            var dismiss = filter(r);
            if (dismiss)
                filteredCells.Add(r);
            return dismiss;
        });

        if (filteredCells.Count > 0)
            cellsStack.Push(filteredCells);
    }

    static Vector2 ChooseRandomCellPoint(Rect r)
    {
        var x = Random.Range(r.xMin, r.xMax);
        var y = Random.Range(r.yMin, r.yMax);
        return new Vector2(x, y);
    }

    Vector2 ChooseNewPoint()
    {
        // The list is copied so that filtering closed regions never alters the cached cells.
        List<Rect> spaceCells = new List<Rect>(GetSpaceCells());

        // Удаление закрытых регионов из состава списка спец.ячеек
        var spaceFilter = GetSpaceFilter();
        if (spaceFilter != null)
        {
            var closedRegions = spaceFilter.GetRegions();
            // Closed regions are queried on every step, so they may change between moves.
            spaceCells.RemoveAll(cellRect => DismissCell(cellRect, closedRegions));
        }

        if (spaceCells.Count == 0) // nowhere to go: stay
            return m_lastPoint;

        // The integer Random.Range excludes its upper bound, so the index is always valid here.
        var cellIndex = UnityEngine.Random.Range(0, spaceCells.Count);
        var chosenCell = spaceCells[cellIndex];

        return ChooseRandomCellPoint(chosenCell);
    }

    void MoveToNextPoint()
    {
        // The leg starts from the actual current position, which is also the fallback target when
        // every cell is closed.
        m_lastPoint = 
            new Vector2(this.transform.position.x, this.transform.position.y);
        
        m_targetPoint = ChooseNewPoint();
        
        iTween.MoveTo(base.gameObject, 
              Utils.Hash("position", 
              new Vector3(m_targetPoint.x, m_targetPoint.y, this.transform.position.z), 
              "speed", 200,
              "easetype", iTween.EaseType.linear,
              "oncomplete", "MoveDone",
              "oncompletetarget", this.gameObject));
    }

    void MoveDone() { MoveToNextPoint(); }

    /// <summary>
    /// A cell is dismissed if it overlaps any closed region. A null region set dismisses nothing.
    /// </summary>
    static bool DismissCell(Rect cell, IEnumerable<Rect> closedRegions)
    {
        if (closedRegions == null)
            return false;
        
        foreach (var tgtCell in closedRegions)
        {
            if (MathUtils.RectanglesIsOverlap(tgtCell, cell))
                return true;
        }
        return false;
    }

    void OnDrawGizmos()
    {
        // Draws the camera bounds, every cached cell (translucent red when dismissed, white
        // wireframe when open), the closed regions, and the current leg.
        var camBounds = DiscreteSpaceUtils.GetDefaultCameraBounds(Camera.main);
        Gizmos.DrawWireCube(camBounds.center, camBounds.size);
        
        var spaceProvider = GetSpaceProvider();
        var spaceFilter = GetSpaceFilter();

        var closedRegions = spaceFilter == null ? null : spaceFilter.GetRegions();
        
        if (spaceProvider != null)
        {
            var spaceCells = GetSpaceCells();
            
            foreach (var cellPos in spaceCells)
            {
                if (DismissCell(cellPos, closedRegions))
                {
                    Gizmos.color = new Color(1f, 0f, 0f, 0.25f);
                    Gizmos.DrawCube(cellPos.center, 
                        new Vector3(cellPos.width, cellPos.height, 1f));
                }
                else 
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawWireCube(cellPos.center, 
                        new Vector3(cellPos.width, cellPos.height, 1f));
                }
            }
        }

        if (spaceFilter != null)
        {
            Gizmos.color = new Color(1f, 0f, 0f, 0.4f);
            // closedRegions is non-null here only through GetRegions, because this block runs only
            // when a filter exists.
            foreach (var r in closedRegions)
            {
                Gizmos.DrawCube(r.center, new Vector3(r.width, r.height, 1f));
            }
        }
        
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(new Vector3(m_lastPoint.x, m_lastPoint.y, this.transform.position.z), 
                        new Vector3(m_targetPoint.x, m_targetPoint.y, this.transform.position.z));
    }
}
