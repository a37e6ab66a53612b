/*
 * Loops a hand gesture hint. The hand appears enlarged at the first waypoint, presses down, slides
 * along the waypoints on a linear HOTween path, lifts, hides for offDuration and repeats. Play
 * starts the loop, and each call starts another coroutine. OnDestroy stops every coroutine.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class SwipeHint : MonoBehaviourBase {

    public Vector3[] waypoints;

    public tk2dSprite handSprite;

    private void Start() {

    }

    public float upFingerTime = 0.5f;
    public float downFingerTime = 0.5f;

    public float swipeDurationPerSegment = 1f;

    public float offDuration = 2.0f;

    public float fingerUpScale = 1.2f;

    void OnDestroy() {
        StopAllCoroutines();
    }

    public void Play() {
        StartCoroutine(PlayCoroutine());
    }

    IEnumerator PlayCoroutine() {
        // With no waypoints the loop still runs, pressing and lifting the hand in place without
        // moving it.
        if (waypoints.Length == 0) {
            Debug.Log("There are no waypoints to indicate position");
        }

        while (true) {
            
            if (waypoints.Length > 0) {
                handSprite.transform.position = waypoints[0];
            }

            // The larger scale shows the finger raised; pressing resets it to one.
            handSprite.transform.localScale = new Vector3(fingerUpScale, fingerUpScale, fingerUpScale);
            handSprite.gameObject.SetActive(true);
            handSprite.SetSprite("HandFingerUp");

            yield return new WaitForSeconds(upFingerTime);

            handSprite.transform.localScale = Vector3.one;
            handSprite.SetSprite("HandFingerDown");

            yield return new WaitForSeconds(downFingerTime);

            if (waypoints.Length > 0) {
                // Duration grows with the waypoint count: 3 waypoints at 1 s each take 3 s.
                HOTween.To(handSprite.transform, swipeDurationPerSegment * waypoints.Length,
                    new TweenParms()
                        .Prop("position", new PlugVector3Path(waypoints, PathType.Linear))
                        .Ease(EaseType.Linear)
                );

                // Waits for the tween plus downFingerTime, so the finger rests pressed at the end
                // before it lifts.
                yield return new WaitForSeconds(swipeDurationPerSegment * waypoints.Length + downFingerTime);
            }

            handSprite.transform.localScale = new Vector3(fingerUpScale, fingerUpScale, fingerUpScale);
            handSprite.SetSprite("HandFingerUp");

            yield return new WaitForSeconds(upFingerTime);

            handSprite.gameObject.SetActive(false);
            yield return new WaitForSeconds(offDuration);
        }
    }
}
