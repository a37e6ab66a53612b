/*
 * Spawns one animated sprite from the prefab each frame at a random spot, playing a random clip
 * from those looked up by name in Start, with a random flip and transparency.
 */
using UnityEngine;

public class TestSprite : Singleton<TestSprite>
	{
	public GameObject animPrefab;
	public string[] clips;
	private int[] clipIds;
	
	void Start()
		{
		tk2dAnimatedSprite animPrefabSprite = animPrefab.GetComponent<tk2dAnimatedSprite>();
		clipIds = new int[clips.Length];
		for (int i = 0; i < clips.Length; i++)
			{
			clipIds[i] = animPrefabSprite.GetClipIdByName(clips[i]);
			}
		}
		
	void Update()
		{
		// Each of x and y falls between -10 and 10.
		Vector3 offset = 10f * new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
		GameObject animObj = Singleton<GameManager>.Instance.InstantiateDynamic(animPrefab, offset, Quaternion.identity);
		tk2dAnimatedSprite sprite = animObj.GetComponent<tk2dAnimatedSprite>();
		// The integer Range excludes its maximum, so every clip index is valid when clips is
		// non-empty.
		int curClipIndex = Random.Range(0, clipIds.Length);
		sprite.Play(clipIds[curClipIndex]);
		sprite.animationCompleteDelegate = GameManager.SpriteAnimComplete;
		
		if (Random.value < 0.5f)
			{
			sprite.FlipX = true;
			}
			
		sprite.color = new Color(1f, 1f, 1f, Random.value);
		}
		
	private void AnimCompleteDelegate(tk2dAnimatedSprite sprite, int clipId)
		{
		GameManager.Destroy(sprite.gameObject);
		}
	}
