// The Unity player's part, and no more: starts the iap.php stand-in on loopback, puts the scene's
// objects in place, plays frames and turns typed lines into clicks and presses.
using System;
using System.IO;
using UnityEngine;

public class Program {

	public static void Main (string[] args) {
		new IapServer ("http://localhost:8099/", File.ReadAllLines (args.Length > 0 ? args[0] : "stubs/packs.txt"));
		new GameObject ("GameManager").AddComponent<GameManager> ();
		Merchant merchant = new GameObject ("Merchant").AddComponent<Merchant> ();

		for (string line = string.Empty; line != null; line = Console.ReadLine ()) {
			line = line.Trim ();
			if (line.StartsWith ("click ")) {
				foreach (BasicCard card in UnityEngine.Object.FindObjectsOfType (typeof (BasicCard)))
					if ("click " + card.cardNumberAndSet == line)
						card.gameObject.SendMessage ("OnMouseUp");
			} else if (line == "hide" || line == "show") {
				merchant.enabled = line == "show";
			} else {
				Engine.press = line;
			}

			for (int i = 0; i < 10; i++)
				Engine.Frame ();
			foreach (BasicCard card in UnityEngine.Object.FindObjectsOfType (typeof (BasicCard)))
				Console.WriteLine ("card " + card.cardNumberAndSet + " " + card.image + " " + card.transform.position);
			Console.WriteLine ("GUI: " + string.Join (" | ", Engine.shown));
		}
	}
}
