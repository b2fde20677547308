/*
 * Acts as a palette swatch that drag sources start from. Starting a drag returns CPaintGame's
 * shared draggable prepared for this swatch, so the swatch itself never moves. With
 * CreateAutoObject set, Awake builds a square quad of side Radius*2 whose material shows a circle
 * texture in the swatch color; as the class runs in edit mode, it uses shared mesh and material
 * outside play mode. Two editor helpers rebuild the texture or the mesh on request.
 */
using System;
using UnityEngine;


[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class PaintColorSource : MonoBehaviour, IDragSource
{
	public int ColorIndex;
	/// <summary>
	/// Half the side of the generated quad, so the default of 38 yields a 76-unit square.
	/// </summary>
	public float Radius = 38;
	public bool CreateAutoObject;

	IDragSource IDragSource.StartDrag()
	{
		return CPaintGame.I.GetDragableColor(this);
	}

	void IDragSource.DragPerformed(IDragDestination dst)
	{
	}

	void IDragSource.DragStopped()
	{
	}

	void Awake()
	{
		// Without CreateAutoObject the existing mesh and material are left as they are.
		if (!CreateAutoObject)
		{
			return;
		}
		CPaintGame cpaintGame = (CPaintGame)FindObjectOfType(typeof(CPaintGame));
		if (cpaintGame == null)
		{
			return;
		}
		var mesh = GeomUtils.CreatePlaneMesh(Radius * 2, Radius * 2);
		// In play mode the per-instance mesh and material are set; outside it the shared ones are
		// set with a new copy of the material, since Unity's per-instance accessors create copies
		// that it warns against in edit mode.
		if (Application.isPlaying)
		{
			gameObject.GetOrAddComponent<MeshFilter>().mesh = mesh;
			gameObject.GetOrAddComponent<MeshRenderer>().material = cpaintGame.ColorMaterial;
			if (renderer.material != null)
			{
				renderer.material.mainTexture = cpaintGame.CreateCircleTexture(ColorIndex);
			}
		}
		else
		{
			gameObject.GetOrAddComponent<MeshFilter>().sharedMesh = mesh;
			gameObject.GetOrAddComponent<MeshRenderer>().sharedMaterial = new Material(cpaintGame.ColorMaterial);
			if (renderer.sharedMaterial != null)
			{
				renderer.sharedMaterial.mainTexture = cpaintGame.CreateCircleTexture(ColorIndex);
			}
		}
	}

	/// <summary>
	/// Uses the passed index rather than ColorIndex, so the preview can show a value before the
	/// field is set, and it changes only the texture of the material already assigned.
	/// </summary>
	public void ChangeImageInEditor(int colorIndex)
	{
		if (CreateAutoObject)
		{
			CPaintGame cpaintGame = (CPaintGame)FindObjectOfType(typeof(CPaintGame));
			if (cpaintGame == null)
			{
				return;
			}
			if (renderer.sharedMaterial != null)
			{
				renderer.sharedMaterial.mainTexture = cpaintGame.CreateCircleTexture(colorIndex);
			}
		}
	}

	/// <summary>
	/// Unlike Awake, it ignores CreateAutoObject and always assigns a new quad and material copy.
	/// </summary>
	public void ApplyMeshInEditor()
	{
		CPaintGame cpaintGame = (CPaintGame)FindObjectOfType(typeof(CPaintGame));
		if (cpaintGame == null)
		{
			return;
		}
		var mesh = GeomUtils.CreatePlaneMesh(Radius * 2, Radius * 2);
		gameObject.GetOrAddComponent<MeshFilter>().sharedMesh = mesh;
		gameObject.GetOrAddComponent<MeshRenderer>().sharedMaterial = new Material(cpaintGame.ColorMaterial);
		if (renderer.sharedMaterial != null)
		{
			renderer.sharedMaterial.mainTexture = cpaintGame.CreateCircleTexture(ColorIndex);
		}
	}

	void Start()
	{
		Utils.SetupDefaultCollider(gameObject);
	}

	void Touched()
	{
		// Raises the event that makes CPaintGame cancel a running hint and play the take sound.
		CPaintGame.TakeColor.Call();
	}
}
