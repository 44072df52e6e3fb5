/*
 * Holds a card's number and image name (SetCard(7) gives "pack7") and forwards a mouse release to
 * the manager, which SetManager must set first, with the card's GameObject.
 */
using UnityEngine;

public class BasicCard : MonoBehaviour {

	public int cardNumberAndSet;
	public string image;
	private GameObject manager;

	public void SetCard (int id) {
		SetCard (id, "pack" + id);
	}

	public void SetCard (int id, string image) {
		cardNumberAndSet = id;
		this.image = image;
	}

	public void SetManager (GameObject _manager) {
		manager = _manager;
	}

	void OnMouseUp () {
		manager.SendMessage ("OnMouseUp", gameObject);
	}
}
