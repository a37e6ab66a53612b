/*
 * Builds one mesh holding a square of the fire's core sprite for each particle of the core and
 * follow trail systems, rebuilt from scratch on every Update. The constructor takes both systems
 * from the fire and the core sprite's UVs from its sprite collection.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireMesh : MagicMesh {
	Transform transform;
	MagicParticleSystem<FireCoreTrailParticle> coreTrailPS;
	MagicParticleSystem<MagicParticle> followTrailPS;
	
	Vector2 coreUV0;
	Vector2 coreUV1;
	Vector2 coreUV2;
	Vector2 coreUDir;
	
	/// <summary>
	/// Only three corner UVs are read; the fourth is derived in Update as UV2 + (UV1 - UV0), which
	/// fits a sprite whose UVs form a parallelogram.
	/// </summary>
	public FireMesh(Fire f) {
		transform = f.transform;
		coreTrailPS = f.coreTrailPS;
		followTrailPS = f.followTrailPS;
		int coreSpriteId = f.spriteCollectionData.inst.GetSpriteIdByName(f.coreSpriteName);
		Vector2[] coreUVs = f.spriteCollectionData.inst.spriteDefinitions[coreSpriteId].uvs;
		coreUV0 = coreUVs[0];
		coreUV1 = coreUVs[1];
		coreUV2 = coreUVs[2];
		coreUDir = coreUV1 - coreUV0;
	}

	/// <summary>
	/// A quad of the core sprite for each live particle of the core and follow trails, as wide as
	/// the particle's size, around its position on the fire's object.
	/// </summary>
	public override void Update() {
		List<MagicParticle> particles = new List<MagicParticle>(coreTrailPS);
		particles.AddRange(followTrailPS);
		Vector3[] verts = new Vector3[4 * particles.Count];
		Vector2[] uvs = new Vector2[4 * particles.Count];
		int[] tris = new int[6 * particles.Count];
		for (int i = 0; i < particles.Count; i++) {
			// Particle positions are in world space; the mesh is in the fire's local space.
			Vector3 p = transform.InverseTransformPoint(particles[i].position);
			float h = 0.5f * particles[i].size;
			int v = 4 * i;
			// Corners go bottom-left, bottom-right, top-left, top-right; for size 2 they lie 1
			// unit each way from p.
			verts[v] = p + new Vector3(-h, -h, 0f);
			verts[v + 1] = p + new Vector3(h, -h, 0f);
			verts[v + 2] = p + new Vector3(-h, h, 0f);
			verts[v + 3] = p + new Vector3(h, h, 0f);
			uvs[v] = coreUV0;
			uvs[v + 1] = coreUV1;
			uvs[v + 2] = coreUV2;
			uvs[v + 3] = coreUV2 + coreUDir;
			// The two triangles of each quad, (v, v+2, v+1) and (v+2, v+3, v+1), share the
			// diagonal from v+1 to v+2.
			tris[6 * i] = v; tris[6 * i + 1] = v + 2; tris[6 * i + 2] = v + 1;
			tris[6 * i + 3] = v + 2; tris[6 * i + 4] = v + 3; tris[6 * i + 5] = v + 1;
		}
		// Triangles are emptied first because Unity rejects a vertex array smaller than the
		// indices the old triangles use, which happens when the particle count drops.
		mesh.triangles = new int[0];
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = tris;
	}
}
