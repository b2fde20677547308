/*
 * A textured plane that swaps its texture when the mouse enters or leaves. In Awake, including in
 * edit mode, it sizes a BoxCollider and a plane mesh to DefaultTexture's pixel size and gives the
 * renderer its own copy of ElementMaterial showing that texture.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class TextureMouseInteraction : MonoBehaviour, IScreenMouseInteraction
{
    public Material ElementMaterial;
    public Texture2D DefaultTexture;
    public Texture2D OnCursorTexture;

    // -------------------------------------------------------------------------------
    #region IScreenMouseInteraction implementation
    void IScreenMouseInteraction.HandleMouseEnter()
    {
        this.renderer.material.mainTexture = OnCursorTexture;
    }

    void IScreenMouseInteraction.HandleMouseLeave()
    {
        this.renderer.material.mainTexture = DefaultTexture;
    }
    #endregion

    // -------------------------------------------------------------------------------
    void Awake()
    {
        Initialize();
    }

    // -------------------------------------------------------------------------------
    void Initialize()
    {
        // Without a default texture there is no size to work from, so the collider, mesh and
        // material are left as they are.
        if (DefaultTexture == null)
            return;

        var collider = ObjectUtils.GetOrAddComponent<BoxCollider>(gameObject);
        // The collider is sized in texture pixels; a 256x64 texture gives a size of (256, 64, 1).
        collider.size = new Vector3(DefaultTexture.width, DefaultTexture.height, 1f);

        // initial mesh
        gameObject.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(DefaultTexture.width, DefaultTexture.height);

        if (ElementMaterial != null)
        {
            Material previousMaterial = null;
            // In play mode renderer.material gives a per-object instance. In edit mode the copy is
            // assigned to sharedMaterial instead, because reading .material outside play mode
            // makes Unity create and leak a material instance.
            if (Application.isPlaying)
            {
                // playing mode
                previousMaterial  = renderer.material;

                renderer.material = new Material(ElementMaterial);
                renderer.material.mainTexture = DefaultTexture;
            }
            else
            {
                // edit mode
                renderer.sharedMaterial = new Material(ElementMaterial);
                renderer.sharedMaterial.mainTexture = DefaultTexture;
            }

            // In play mode the tint of the material the object had before is carried over to the
            // new copy.
            if (Application.isPlaying && previousMaterial != null)
                renderer.material.color = previousMaterial.color;
        }
    }
}
