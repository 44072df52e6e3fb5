using UnityEngine;

public class CameraControl : MonoBehaviour {

	// How far below the camera, which looks down on the table, a zoomed card is shown.
	private const float SHOW_CARD_DISTANCE = 50;

	public static Vector3 GetShowCardPos () {
		Vector3 position = Camera.mainCamera.transform.position;
		position.y -= SHOW_CARD_DISTANCE;
		return position;
	}
}
