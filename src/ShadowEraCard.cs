/*
 * Names a card-number object after its number, so 7 becomes "7".
 */
using UnityEngine;

public class ShadowEraCard : MonoBehaviour {

	public static void SetNumber (GameObject cardNumber, int number) {
		cardNumber.name = number.ToString ();
	}
}
