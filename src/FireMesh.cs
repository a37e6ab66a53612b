using UnityEngine;

public class FireMesh : MagicMesh {
	MagicParticleSystem<FireCoreTrailParticle> coreTrailPS;
	MagicParticleSystem<MagicParticle> followTrailPS;
	
	Vector2 coreUV0;
	Vector2 coreUV1;
	Vector2 coreUV2;
	Vector2 coreUDir;
	
	public FireMesh(Fire f) {
		coreTrailPS = f.coreTrailPS;
		followTrailPS = f.followTrailPS;
		int coreSpriteId = f.spriteCollectionData.inst.GetSpriteIdByName(f.coreSpriteName);
		Vector2[] coreUVs = f.spriteCollectionData.inst.spriteDefinitions[coreSpriteId].uvs;
		coreUV0 = coreUVs[0];
		coreUV1 = coreUVs[1];
		coreUV2 = coreUVs[2];
		// UV direction along the sprite's u axis, from the first to the second UV corner.
		coreUDir = coreUV1 - coreUV0;
	}
}
