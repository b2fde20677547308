/*
 * Breaks an exSprite target into a SquareSize by SquareSize grid of quad meshes. Each quad is
 * textured with its own slice of the sprite's atlas rectangle and shares the target's material.
 * Each piece then flies off in a randomly rotated direction while spinning, until it leaves the
 * main camera's pixel rect, and then its mesh and object are destroyed. DoActionImpl stores the
 * piece size and material in fields before CreatePlane reads them. The target itself is not hidden
 * or destroyed here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescription(Name="Object Explosion")]
public class ActionObjectExplosion : ActionBase {

	public int SquareSize;
	public int ParticleSpeed;
	public int ParticleRotation;
	private float m_particle_width;
	private float m_particle_height;
	private Material m_sourceMat;

	protected override void DoActionImpl(GameObject target) {
		var sprite = target.GetComponent<exSprite>();
		// For example, a 128-wide sprite with SquareSize 4 gives pieces 32 units wide. With
		// SquareSize 0 the loops create no pieces.
		m_particle_width = sprite.width/this.SquareSize;
		m_particle_height = sprite.height/this.SquareSize;
		m_sourceMat = target.renderer.material;
		// Each piece's direction is the previous piece's direction rotated by a random angle, so
		// the directions form a random walk that starts from the diagonal (1, 1).
		Vector3 translateDirection = new Vector3(1, 1, 0);
		for (int i = 0; i < SquareSize; ++i) {
			for (int j = 0; j < SquareSize; ++j) {
				var part = CreatePlane(
						new Vector2(i, j),
						target.transform.position,
						sprite.atlas.elements[sprite.index].coords
					);
				var rotationValue = Mathf.Deg2Rad*Random.Range(-180f, 180f);
				// The old x is saved because the y formula needs it after x has been overwritten.
				// Together the two lines form a standard 2D rotation.
				var x = translateDirection.x;
				translateDirection.x = -translateDirection.y*Mathf.Sin(rotationValue) + translateDirection.x*Mathf.Cos(rotationValue);
				translateDirection.y = translateDirection.y*Mathf.Cos(rotationValue) + x*Mathf.Sin(rotationValue);
				// Normalizing the direction keeps each piece's speed at ParticleSpeed units per
				// second, whatever the rotation.
				StartCoroutine(MoveParticle(part, translateDirection.normalized));
			}
		}
	}

	IEnumerator MoveParticle(GameObject go, Vector3 direction) {
		var screenOut = false;
		do {
			yield return null;
            go.transform.Translate(direction*this.ParticleSpeed*Time.deltaTime, Space.World);
            // Each piece spins around the world Z axis by ParticleRotation scaled by frame time.
            go.transform.RotateAround(Vector3.forward, this.ParticleRotation * Time.deltaTime);
            screenOut = CheckPosition(go.transform.position);
		} while (!screenOut);
		// A mesh created by reading MeshFilter.mesh is not freed when its GameObject is destroyed,
		// so it is destroyed explicitly.
		Destroy(go.GetComponent<MeshFilter>().mesh);
		Destroy(go);
	}

	GameObject CreatePlane(Vector2 cell, Vector3 position, Rect atlasCoords) {
		var particleGameObject = new GameObject("Cell_" + cell.x +"_"+ cell.y);
		particleGameObject.AddComponent<MeshFilter>();
		particleGameObject.AddComponent<MeshRenderer>();
        Mesh mesh = particleGameObject.GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        // The vertex order is bottom-left, top-left, bottom-right, top-right. This matches the UV
        // order from GetUVByIndex and the triangles (0,1,3) and (0,3,2), which together cover the
        // quad.
        mesh.vertices = new Vector3[] {
            new Vector3(-m_particle_width/2 , -m_particle_height/2, 0),
            new Vector3(-m_particle_width/2 , m_particle_height/2, 0),
            new Vector3(m_particle_width/2 , -m_particle_height/2, 0),
            new Vector3(m_particle_width/2 , m_particle_height/2, 0),
        };
		mesh.uv = GetUVByIndex(cell, atlasCoords);
		// The second UV set spans 0 to 1 across each single piece, not across the whole sprite.
		mesh.uv2 = new Vector2[] {
            new Vector2(0.0f , 0.0f),
            new Vector2(0.0f , 1.0f),
            new Vector2(1.0f , 0.0f),
            new Vector2(1.0f , 1.0f),
        };
        mesh.triangles = new int[] {0, 1, 3, 0, 3, 2};
        particleGameObject.renderer.material = m_sourceMat;
        // The new object has no parent, so this is its world position. Every piece starts at the
        // target's center rather than at its own cell's offset.
        particleGameObject.transform.localPosition = position;
		return particleGameObject;
	}

	private Vector2[] GetUVByIndex(Vector2 cell, Rect atlasCoords) {
		// For example, an atlas rect with u from 0.25 to 0.75 and SquareSize 4 gives a cell width
		// of 0.125, so cell x = 1 spans u from 0.375 to 0.5.
		var cellUvWidth = (atlasCoords.xMax - atlasCoords.xMin)/SquareSize;
		var cellUvHeight = (atlasCoords.yMax - atlasCoords.yMin)/SquareSize;
		return new Vector2[] {
            new Vector2(atlasCoords.xMin + cell.x*cellUvWidth , atlasCoords.yMin + cell.y*cellUvHeight),
            new Vector2(atlasCoords.xMin + cell.x*cellUvWidth , atlasCoords.yMin + (cell.y + 1)*cellUvHeight),
            new Vector2(atlasCoords.xMin + (cell.x + 1)*cellUvWidth , atlasCoords.yMin + cell.y*cellUvHeight),
            new Vector2(atlasCoords.xMin + (cell.x + 1)*cellUvWidth , atlasCoords.yMin + (cell.y + 1)*cellUvHeight),
        };
	}

	/// <summary>
	/// Returns true once the projected point falls outside the main camera's pixel rect; only its
	/// screen x and y are tested.
	/// </summary>
	private bool CheckPosition(Vector3 position) {
		var screenPosition = Camera.mainCamera.WorldToScreenPoint(position);
		if(Camera.mainCamera.pixelRect.Contains(screenPosition)) {
			return false;
		}
		return true;
	}
    
}
