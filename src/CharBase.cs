using UnityEngine;

/// <summary>
/// A fighter's body: plays its actions as clips of its animated sprite, named as the actions, and
/// goes back to Idle when a one-shot action ends.
/// </summary>
public class CharBase : MonoBehaviourBase {
	public enum Action {
		Idle,
		Cast,
		Revive,
		Hit,
		Win,
		Defeat
	}

	public Transform magicSource;
	public Transform[] bones;
	public float playSpeed = 1f;

	Action action;
	tk2dAnimatedSprite animSprite;

	public Transform MagicSourceTransform {
		get {
			return magicSource;
		}
	}

	public float PlaySpeed {
		get {
			return playSpeed;
		}
	}

	public Transform GetRandomBone() {
		return bones[Random.Range(0, bones.Length)];
	}

	public void PlayAction(Action newAction) {
		if (animSprite == null) {
			animSprite = GetComponentInChildren<tk2dAnimatedSprite>();
			animSprite.animationCompleteDelegate = ActionComplete;
		}
		action = newAction;
		animSprite.Play(newAction.ToString());
	}

	void ActionComplete(tk2dAnimatedSprite completedSprite, int clipId) {
		if (action == Action.Cast || action == Action.Revive || action == Action.Hit) {
			PlayAction(Action.Idle);
		}
	}

	public void CastAgain(bool revive) {
		PlayAction(revive ? Action.Revive : Action.Cast);
	}

	public void HitWhileCasting() {
		PlayAction(Action.Hit);
	}

	/// <summary>
	/// Fresh for a new fight: back to the idle stance.
	/// </summary>
	public void StaminaReset() {
		PlayAction(Action.Idle);
	}

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}
}
