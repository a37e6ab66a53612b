/*
 * Plays every child sprite animation from its first frame at start and destroys its own object
 * once duration has passed; SetColor tints every child sprite.
 */
using UnityEngine;

public class EnergyBeamWarning : MonoBehaviourBase {

    public float duration = 1f;

	void Start () {
        Invoke(new Task(End), duration);

        foreach (tk2dSpriteAnimator child in GetComponentsInChildren<tk2dSpriteAnimator>())
        {
            child.StopAndResetFrame();
            child.Play();
        }
	}
	
	void End() {
		GameObject.Destroy(gameObject);
	}

    public void SetColor(Color color)
    {
        foreach (tk2dSprite child in GetComponentsInChildren<tk2dSprite>())
        {
            child.color = color;
        }
    }
}
