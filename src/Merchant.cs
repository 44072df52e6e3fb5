using UnityEngine;

public class Merchant : MonoBehaviour {

	public static Merchant Instance;
	public static bool showingBuyCrystals = false;

	public Texture2D shadowCrystalTexture;
	public PackManager packManager;

	void Awake () {
		Instance = this;
		// The crystal icon is art: a blank placeholder stands for it.
		shadowCrystalTexture = new Texture2D (16, 16);
	}

	void Start () {
		packManager = new PackManager (gameObject);
	}

	// Unity calls OnEnable before Start, while there is no PackManager yet.
	void OnEnable () {
		if (packManager != null)
			packManager.Play (true);
	}

	void OnDisable () {
		if (packManager != null)
			packManager.Play (false);
	}

	void OnGUI () {
		packManager.OnGUI ();

		if (showingBuyCrystals) {
			GUILayout.Box ("Shadow Crystals: " + GameManager.GetPlayerShadowCrystals ());
			if (GUILayout.Button ("Close", "button"))
				showingBuyCrystals = false;
		}
	}

	public void OnMouseUp (GameObject card) {
		packManager.OnMouseUp (card);
	}
}
