/*
 * A draggable colour disc that copies the size, position, material and colour index of a
 * PaintColorSource. Drag outcomes go to the paint game through GEvents: a completed drop reports a
 * right colour and progress, a rejection reports a wrong one, and both a completed drop and a
 * stopped drag hide the disc.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class PaintDragableColor : MonoBehaviour, IDragSource, IDragSource2
{
    public int ColorIndex;

    IDragSource IDragSource.StartDrag()
    {
        return null;
    }

    void IDragSource.DragPerformed(IDragDestination dst)
    {
        TellerIcon.IconAction.Good();

        GEvents.ActionEvent<CPaintGame.PutColor>.Call(
            new CPaintGame.PutColor() { IsRight = true });

        GEvents.ActionEvent<ProgressTextHelper.ProgressAdd>.Call();

        gameObject.SetActive(false);
    }

    void IDragSource.DragStopped()
    {
        gameObject.SetActive(false);
        GEvents.ActionEvent<CPaintGame.DropColor>.Call();
    }

    void IDragSource2.DragRejected()
    {
        TellerIcon.IconAction.Wrong();
        GEvents.ActionEvent<CPaintGame.PutColor>.Call(new CPaintGame.PutColor());
    }

    void Awake()
    {
        var mesh = GeomUtils.CreatePlaneMesh(1, 1);
        gameObject.GetOrAddComponent<MeshFilter>().mesh = mesh;
    }

    public void PrepareForSource(PaintColorSource source)
    {
        // The 1x1 plane mesh set in Awake is scaled to the source's diameter times
        // DragableCircleScale.
        var scale = source.Radius * 2 * CPaintGame.I.DragableCircleScale;
        transform.localScale = new Vector3(scale, scale, 1);
        transform.position = source.transform.position;
        renderer.sharedMaterial = source.renderer.material;
        ColorIndex = source.ColorIndex;
    }
}
