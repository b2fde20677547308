using UnityEngine;

/// <summary>
/// Tells the object under the mouse cursor that the mouse came over it or left it (IScreenMouseInteraction).
/// Objects are picked through PickingHelper.
/// </summary>
public class ScreenMouseInteractionHelper : MonoBehaviour
{
    private GameObject m_hovered;

    void Update()
    {
        if (Camera.main == null)
            return;

        var picked = GEvents.FuncEvent<PickingHelper.PickAtScreen, GameObject>.Call(new PickingHelper.PickAtScreen
        {
            PickAt = Input.mousePosition,
            Filter = go => go.HasInterface<IScreenMouseInteraction>()
        });
        if (picked == m_hovered)
            return;

        if (m_hovered != null)
        {
            foreach (var interaction in m_hovered.GetAllInterfaces<IScreenMouseInteraction>())
                interaction.HandleMouseLeave();
        }
        m_hovered = picked;
        if (m_hovered != null)
        {
            foreach (var interaction in m_hovered.GetAllInterfaces<IScreenMouseInteraction>())
                interaction.HandleMouseEnter();
        }
    }
}
