/*
 * Moves an object in a straight line to a target over a set time after a delay. A new move
 * replaces a running one and starts from where the object is.
 */
using UnityEngine;

public class sTween : MonoBehaviour {

	private Vector3 from;
	private Vector3 to;
	private float time;
	private float elapsed;
	private bool moving = false;

	public static void moveTo (GameObject obj, float time, float delay, Vector3 position) {
		sTween tween = obj.GetComponent<sTween> ();
		if (tween == null)
			tween = obj.AddComponent<sTween> ();
		tween.from = obj.transform.position;
		tween.to = position;
		tween.time = time;
		// Elapsed starts at minus the delay, so the object holds still until elapsed reaches zero.
		tween.elapsed = -delay;
		tween.moving = true;
	}

	public static bool IsMoving (GameObject obj) {
		sTween tween = obj.GetComponent<sTween> ();
		return tween != null && tween.moving;
	}

	void Update () {
		if (moving) {
			elapsed += Time.deltaTime;
			moving = elapsed < time;
			transform.position = moving ? Vector3.Lerp (from, to, elapsed / time) : to;
		}
	}
}
