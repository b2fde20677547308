/*
 * Builds simple meshes in code: a centered quad, a flat disc fan and a rectangular frame with a
 * hole, each as MeshData that Apply or MakeMesh copies into a Unity Mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GeomUtils {
	/// <summary>
	/// Holds mesh arrays; Apply needs positions and triIndices, while normals and uv0 are copied
	/// only when non-empty.
	/// </summary>
	public class MeshData {
		public Vector3[] positions;
		public Vector3[] normals;
		public Vector2[] uv0;
		public Vector2[] uv1;
		public int[] triIndices;

		public Mesh MakeMesh() {
			Mesh mesh = new Mesh();
			Apply( mesh );
			return mesh;
		}

		public void Apply( Mesh mesh ) {
			if ( positions == null || triIndices == null )
				throw new System.InvalidOperationException( "Attempt to apply to mesh from data, but necessary data isn't initialized" );

			// Vertices go first because Unity checks triangle indices against the current vertex
			// count when triangles are set.
			mesh.vertices = positions;
			mesh.triangles = triIndices;

			if ( normals != null && normals.Length > 0 )
				mesh.normals = normals;

			if ( uv0 != null && uv0.Length > 0 )
				mesh.uv = uv0;

			mesh.RecalculateBounds();
		}

		/// <summary>
		/// Swaps each triangle's first and third index, so (0,1,2) becomes (2,1,0), reversing its
		/// winding and facing.
		/// </summary>
		public void ChangeFrontFacing() {
			int triCount = triIndices.Length / 3;
			for ( int t = 0; t < triCount; ++t ) {
				int a = triIndices[t * 3];
				int c = triIndices[t * 3 + 2];

				triIndices[t * 3] = c;
				triIndices[t * 3 + 2] = a;
			}
		}
	}

	/// <summary>
	/// Quad centered on the origin in XY, corners bottom-left, top-left, top-right, bottom-right,
	/// with UV (0,0) to (1,1).
	/// </summary>
	public static MeshData CreatePlaneMeshData( float width, float height ) {
		float halfWidth = width / 2.0f, halfHeight = height / 2.0f;

		MeshData data = new MeshData();
		data.positions = new Vector3[] {
			new Vector3( -halfWidth, -halfHeight, 0 ),
			new Vector3( -halfWidth, halfHeight, 0 ),
			new Vector3( halfWidth, halfHeight, 0 ),
			new Vector3( halfWidth, -halfHeight, 0 )
		};

		data.normals = new Vector3[] {
			Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward
		};

		data.uv0 = new Vector2[] {
			new Vector2( 0, 0 ), new Vector2( 0, 1 ), new Vector2( 1, 1 ), new Vector2( 1, 0 )
		};

		data.triIndices = new int[] { 0, 1, 2, 2, 3, 0 };

		return data;
	}

	public static Mesh CreatePlaneMesh( float width, float height ) {
		var meshData = CreatePlaneMeshData( width, height );
		Mesh mesh = new Mesh();
		mesh.vertices = meshData.positions;
		mesh.normals = meshData.normals;
		mesh.uv = meshData.uv0;
		mesh.triangles = meshData.triIndices;
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// Vertex 0 is the center at UV (0.5,0.5), then segments + 1 rim points, giving 3 * segments
	/// indices and no normals; UVs map -radius..radius to 0..1.
	/// </summary>
	public static MeshData CreateDiscXYMeshData( float radius, int segments ) {
		Func<float, float, Vector2> getUVForPos = (x, y) => {
			float uvx = ( x / radius ), uvy = ( y / radius );
			return new Vector2( uvx * 0.5f + 0.5f, uvy * 0.5f + 0.5f );
		};
		var positions = new List<Vector3>();
		var uv0 = new List<Vector2>();
		var indices = new List<int>();

		positions.Add( Vector3.zero );
		uv0.Add( new Vector2( 0.5f, 0.5f ) );

		// The rim starts at angle -PI, at (0, -radius); the last step at PI lands there again,
		// closing the ring with a duplicate vertex.
		var firstAngle = Mathf.Lerp( -Mathf.PI, Mathf.PI, 0 / (float)segments );
		var firstPt = new Vector3( Mathf.Sin( firstAngle ) * radius, Mathf.Cos( firstAngle ) * radius, 0 );
		positions.Add( firstPt );
		uv0.Add( getUVForPos( firstPt.x, firstPt.y ) );

		// Each new rim point adds triangle (new, center, previous), e.g. 2, 0, 1 for the first
		// segment.
		Action<Vector3> AddPos = somePos => {
			positions.Add( somePos );
			uv0.Add( getUVForPos( somePos.x, somePos.y ) );
			indices.Add( positions.Count - 1 );
			indices.Add( 0 );
			indices.Add( positions.Count - 2 );
		};

		float fSegments = segments;
		for ( int i = 1; i <= segments; ++i ) {
			var angle = Mathf.Lerp( -Mathf.PI, Mathf.PI, i / fSegments );
			var x = Mathf.Sin( angle ) * radius;
			var y = Mathf.Cos( angle ) * radius;

			AddPos( new Vector3( x, y, 0 ) );
		}

		MeshData res = new MeshData {
			positions = positions.ToArray(),
			uv0 = uv0.ToArray(),
			triIndices = indices.ToArray()
		};

		return res;
	}

	/// <summary>
	/// Eight triangles over outer corners 0-3 and inner corners 4-7, two per side strip (bottom,
	/// left, top, right), leaving the inner rectangle empty.
	/// </summary>
	private static int[] GetRectIndices() {
		const int segments = 8;
		const int iterations = 3;
		const int indicesCount = segments * iterations;
		int[] indices = new int[indicesCount];
		int index = 0;

		var addIndices = new Action<int, int, int>( ( v0, v1, v2 ) => {
			indices[index + 0] = v0;
			indices[index + 1] = v1;
			indices[index + 2] = v2;
			index += 3;
		} );

		addIndices( 0, 7, 3 );
		addIndices( 0, 4, 7 );
		addIndices( 0, 5, 4 );
		addIndices( 0, 1, 5 );
		addIndices( 1, 6, 5 );
		addIndices( 1, 2, 6 );
		addIndices( 2, 7, 6 );
		addIndices( 2, 3, 7 );

		return indices;
	}

	private static void GetRect( float outerWidth, float outerHeight, float innerWidth, float innerHeight, out Vector3[] positions, out Vector2[] texcoords ) {
		var left_0 = 0f;
		var bottom_0 = 0f;
		var right_0 = outerWidth;
		var top_0 = outerHeight;

		// The inner rectangle is inset by half the size difference on each side, so it stays
		// centered.
		var penSizeX = ( outerWidth - innerWidth ) / 2;
		var penSizeY = ( outerHeight - innerHeight ) / 2;

		var left_1 = left_0 + penSizeX;
		var bottom_1 = bottom_0 + penSizeY;
		var right_1 = right_0 - penSizeX;
		var top_1 = top_0 - penSizeY;

		var z = 0f;

		positions = new Vector3[] {
			new Vector3(left_0, bottom_0, z), new Vector3(left_0, top_0, z), new Vector3(right_0, top_0, z), new Vector3(right_0, bottom_0, z),
			new Vector3(left_1, bottom_1, z), new Vector3(left_1, top_1, z), new Vector3(right_1, top_1, z), new Vector3(right_1, bottom_1, z)
		};
		texcoords = new Vector2[positions.Length];

		for ( int i = 0; i < texcoords.Length; ++i ) {
			var pos = positions[i];
			// UVs are taken before the shift below, so outer corners map to 0 and 1.
			texcoords[i] = new Vector2( pos.x / outerWidth, pos.y / outerHeight );
		}

		// This centers the shape on (0.5,0.5): outer 2 by 1, inner 1 by 0.5 give outer x
		// -0.5..1.5, y 0..1 and inner x 0..1, y 0.25..0.75.
		var normPos = new Vector3( ( 1 - outerWidth ) / 2.0f, ( 1 - outerHeight ) / 2.0f, 0 );

		for ( int i = 0; i < positions.Length; ++i )
			positions[i] = positions[i] + normPos;
	}

	public static MeshData CreateRectMeshData( float outerWidth, float outerHeight, float innerWidth, float innerHeight ) {
		MeshData data = new MeshData();

		data.triIndices = GetRectIndices();
		GetRect( outerWidth, outerHeight, innerWidth, innerHeight, out data.positions, out data.uv0 );

		return data;
	}
}
