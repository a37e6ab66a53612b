/*
 * Holds serializable upgrade data for wands. Each wand has four magic types, and each type is a
 * list of levels with a coin amount and a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UpgradeFileData : SavedData
{
	public List<Wand> wands = new List<Wand>();

    public override void Clear() {
		wands.Clear ();
	}

	[System.Serializable]
	public class WandMagicLevel{
		public int coins;
		public float time;
	}

	[System.Serializable]
	public class WandMagic{
		public List<WandMagicLevel> levels;
	}

	[System.Serializable]
	public class Wand{
		public string name;
		public int level;
		public WandMagic fire;
		public WandMagic ice;
		public WandMagic electric;
		public WandMagic life;

		public int GetUpgradeMaxTotal(){
			// The first level of each magic is not counted as an upgrade, so four magics with 4
			// levels each give 12.
			return (fire.levels.Count - 1) + (ice.levels.Count - 1) + (electric.levels.Count - 1) + (life.levels.Count - 1);
		}
	}
}
