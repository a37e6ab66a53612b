/*
 * Plays a character automatically: after StartFight, a coroutine loops while the fight manager
 * reports a fight. At buttonCheckFrequency it picks a random button, and if that button is charged
 * it fires the spell, attacks with the returned charge, plays a pitched sound and takes on that
 * button's color.
 */
using UnityEngine;
using System.Collections;

public class DuelCharacterAI : MonoBehaviourBase {
	DuelCharacter character;

	public float buttonCheckFrequency = 5; // checks per second
	public float buttonPressTime = 0.5f;
	public float audioPitch = 2;
	public float audioVolume = 0.2f;

	public void StartFight(DuelCharacter sourceCharacter) {
		character = sourceCharacter;
		StartCoroutine(EnemyUpdate());
	}

	IEnumerator EnemyUpdate() {
		while(Singleton<MagicFightManager>.Instance.IsFighting) {
			// 1 / 5 gives a check every 0.2 s with the default.
			yield return new WaitForSeconds(1/buttonCheckFrequency);

			int selectedButtonId = Random.Range(0, character.buttons.Length);
			SpellGemButton button = character.buttons[selectedButtonId];
			if (button.IsCharged) {
				float magicCharge = button.ActivateSpell();
				if (magicCharge > 0) {
					character.Attack(magicCharge);

					AudioObject audioObject = AudioController.Play("Thunder Clap", audioVolume, 0, 0);
					if (audioObject != null) {
						audioObject.GetComponent<AudioSource>().pitch = audioPitch;
					}
					character.MagicColorId = button.MagicColor;
				}

				// This extra pause comes only after a charged button was tried.
				yield return new WaitForSeconds(buttonPressTime);
			}
		}
	}
}
