/*
 * Steps an arrow through a list of body-part positions and shows the task header for the selected
 * part. PartUp and PartDown move the index by one and tween the arrow. When the tween finishes,
 * OnMoveComplete sends the index as "ChangeCurrentPart" to this object and raises OnChanged.
 * Stepping past either end jumps the index to the other end without a tween and raises
 * OnCicleChange with the arrow; SetCiclePos snaps the arrow to that index.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Change Body Part Controller", WorkingScene = "scene-06")]
public class ChangePartController : ComponentBase
{
    public GameObject HorizontalArrow;
    public Transform[] PartPositions;
    /// <summary>
    /// Indexed by the same position as PartPositions, so it needs at least as many entries.
    /// </summary>
    public string[] TaskHeaders;
    private int m_currentPosition = 0;

    public EventPoint OnCicleChange = new EventPoint();
    public EventPoint OnChanged = new EventPoint();
    public EventPoint OnPartSelect = new EventPoint();

    [GEvents.EventHandler]
    private void OnMashaHided(Page.StartTellerIsDone ev)
    {
        ServiceText.SetTaskText taskText = new ServiceText.SetTaskText();
        taskText.Text = TaskHeaders[m_currentPosition].ToUpper();
        GEvents.ActionEvent<ServiceText.SetTaskText>.Call(taskText);

    }

    private void PartUp()
    {
        // Up means a lower index; above index 0 it wraps to the last position.
        int newPos = m_currentPosition - 1;
        if (newPos >= 0 )
        {
            iTween.MoveTo(HorizontalArrow, Utils.Hash("position", PartPositions[newPos].position, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnMoveComplete","oncompletetarget", this.gameObject));
            this.m_currentPosition = newPos;
            OnPartSelect.Raise(this.gameObject);
        }
        else
        {
            // No tween runs on wrap, so OnMoveComplete and the "ChangeCurrentPart" message do not
            // follow here.
            this.m_currentPosition = PartPositions.Length - 1;
            OnCicleChange.Raise(this.HorizontalArrow);
        }

        // Runs on both branches, so the header always matches the new index.
        ServiceText.SetTaskText taskText = new ServiceText.SetTaskText();
        taskText.Text = TaskHeaders[m_currentPosition].ToUpper();
        GEvents.ActionEvent<ServiceText.SetTaskText>.Call(taskText);
    }
    private void PartDown()
    {
        int newPos = m_currentPosition + 1;
        if (newPos < PartPositions.Length)
        {
            iTween.MoveTo(HorizontalArrow, Utils.Hash("position", PartPositions[newPos].position, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnMoveComplete", "oncompletetarget", this.gameObject));
            this.m_currentPosition = newPos;
            OnPartSelect.Raise(this.gameObject);
        }
        else
        {
            // Down past the last position wraps to index 0.
            this.m_currentPosition = 0;
            OnCicleChange.Raise(this.HorizontalArrow);
        }

        ServiceText.SetTaskText taskText = new ServiceText.SetTaskText();
        taskText.Text = TaskHeaders[m_currentPosition].ToUpper();
        GEvents.ActionEvent<ServiceText.SetTaskText>.Call(taskText);
    }

    private void SetCiclePos()
    {
        this.HorizontalArrow.transform.position = PartPositions[m_currentPosition].position;
    }

    private void OnMoveComplete()
    {
        // Runs only after a tween finishes, so the part switch waits for the arrow to arrive.
        this.gameObject.SendMessage("ChangeCurrentPart", m_currentPosition);
        OnChanged.Raise(this.gameObject);
    }

}
