using UnityEngine;

/// <summary>
/// Данный класс реализует интерфейс IPickRefiner и предназначен для уточнения acquire-событий на основании значения точки
/// найденного меш-коллайдера в UV-пространстве текущей текстуры
/// </summary>
[RequireComponent(typeof(MeshCollider))]
public class PickRefinerByTextureAlpha : MonoBehaviour, IPickRefiner
{
	/// <summary>
	/// Пороговое значение альфа-канала. Все координаты, для которых значение альфа канала выше порогового значения
	/// считаются действительными
	/// </summary>
	public float AlphaThreshold = 0.01f;

	bool IPickRefiner.RefinePick(RaycastHit hit)
	{
        // A missing renderer, material or texture accepts the pick, so setup gaps never block
        // input and only log a warning.
        if (renderer == null)
        {
            Debug.LogWarning("No Renderer component");
            return true;
        }

        if (renderer.material == null)
        {
            Debug.LogWarning("Material isn't assigned");
            return true;
        }

	    if (renderer.material.mainTexture == null)
		{
			Debug.LogWarning("Material has no texture");
			return true;
		}

		// textureCoord holds real UVs only for a MeshCollider hit, which RequireComponent
		// guarantees.
		var uv = hit.textureCoord;
		
		// The cast requires a Texture2D main texture, and GetPixelBilinear requires the texture to
		// be readable.
		var tex = (Texture2D)renderer.material.mainTexture;
		var testColor = tex.GetPixelBilinear(uv.x, uv.y);
		// Only alpha strictly above the threshold counts as a hit; with 0.01, fully transparent
		// pixels are rejected.
		return testColor.a > AlphaThreshold;
	}

    #region Debug
    void Awake()
    {
        // Only the first controller found is checked, and a mismatch only logs a warning.
        var dragAndDropController = FindObjectOfType(typeof(DragAndDropController)) 
                                        as DragAndDropController;
        if (dragAndDropController != null 
            && dragAndDropController.DropRegionDefinition 
                != DragAndDropController.DropRegionDefinitionType.ByPoint)
        {
            Debug.LogWarning("'Pick Refiner By Alpha is used', but DropRegionDefinition is not 'ByPoint'");
        }
    }
    #endregion
}
