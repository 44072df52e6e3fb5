/*
 * Keeps the player's crystal balance as the server reports it. On Start it asks the server for the
 * balance, and PurchasePack posts a buy and then runs the caller's callback. Both go through
 * DoPost, which leaves the reply in postMessage for the coroutine that waited on it to parse. The
 * static getters reach the instance that Awake last recorded.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class GameManager : MonoBehaviour {

	public delegate void CallbackFunction ();

	public static GameManager Instance;
	public static bool isServerProcessing = false;

	// The server's address: the example starts the iap.php stand-in here.
	public string serverURL = "http://localhost:8099/";
	public string postMessage = string.Empty;

	// The game's skin is art: a blank one stands for it.
	private static GUISkin guiSkin = new GUISkin ();
	private int playerShadowCrystals = 0;

	void Awake () {
		Instance = this;
	}

	void Start () {
		StartCoroutine (GetCrystalsInDB ());
	}

	public IEnumerator DoPost (string url, string formData) {
		WWW www = new WWW (serverURL + url, Encoding.UTF8.GetBytes (formData));
		yield return www;
		if (www.error != null)
			Debug.LogError ("ERROR: " + url + " - " + www.error);
		postMessage = www.text;
	}

	private IEnumerator GetCrystalsInDB () {
		yield return StartCoroutine (DoPost ("iap.php", "crystals=db\n"));
		SetPlayerShadowCrystals (postMessage);
	}

	private IEnumerator BuyPack (int packId, CallbackFunction callback) {
		isServerProcessing = true;
		yield return StartCoroutine (DoPost ("iap.php", "buy=" + packId + "\n"));
		SetPlayerShadowCrystals (postMessage);
		isServerProcessing = false;
		// The callback runs whether the purchase went through or not.
		callback ();
	}

	// The server answers with the new balance, or with why it refused.
	private void SetPlayerShadowCrystals (string message) {
		int crystals;
		// A reply such as "150" becomes the balance, while an error text leaves the old balance in
		// place.
		if (int.TryParse (message, out crystals))
			playerShadowCrystals = crystals;
		else Debug.LogError ("ERROR: iap.php - " + message);
	}

	public static int GetGUIScale () {
		return Screen.width >= 960 ? 2 : 1;
	}

	public static GUISkin GetGUISkin () {
		GUI.skin = guiSkin;
		return guiSkin;
	}

	public static int GetPlayerShadowCrystals () {
		return Instance.playerShadowCrystals;
	}

	public static void PurchasePack (int packId, CallbackFunction callback) {
		Instance.StartCoroutine (Instance.BuyPack (packId, callback));
	}
}
