using UnityEngine;

/// <summary>
/// A mesh built by code, rebuilt in Update; BuildStrip makes a ribbon along a line of points.
/// </summary>
public class MagicMesh {
	public Mesh mesh = new Mesh();

	public virtual void Update() {
	}

	/// <summary>
	/// A ribbon through count points from start, each point as wide as its size times thickness,
	/// coloured per point, with u running 0..1 along it and v across.
	/// </summary>
	protected void BuildStrip(Vector3[] points, float[] sizes, Color[] pointColors, int start, int count, float thickness) {
		Vector3[] verts = new Vector3[2 * count];
		Color[] cols = new Color[2 * count];
		Vector2[] uvs = new Vector2[2 * count];
		int[] tris = new int[6 * (count - 1)];
		for (int i = 0; i < count; i++) {
			int j = start + i;
			Vector3 along = points[Mathf.Min(j + 1, start + count - 1)] - points[Mathf.Max(j - 1, start)];
			Vector3 across = new Vector3(-along.y, along.x, 0f).normalized * (0.5f * sizes[j] * thickness);
			verts[2 * i] = points[j] - across;
			verts[2 * i + 1] = points[j] + across;
			cols[2 * i] = cols[2 * i + 1] = pointColors[j];
			float u = (float)i / (count - 1);
			uvs[2 * i] = new Vector2(u, 0f);
			uvs[2 * i + 1] = new Vector2(u, 1f);
			if (i < count - 1) {
				int v = 2 * i;
				tris[6 * i] = v; tris[6 * i + 1] = v + 1; tris[6 * i + 2] = v + 2;
				tris[6 * i + 3] = v + 1; tris[6 * i + 4] = v + 3; tris[6 * i + 5] = v + 2;
			}
		}
		mesh.triangles = new int[0];
		mesh.vertices = verts;
		mesh.colors = cols;
		mesh.uv = uvs;
		mesh.triangles = tris;
	}
}
