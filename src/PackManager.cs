/*
 * Shows a paged 4-by-3 grid of packs for sale and handles zooming one card in and buying it. Page
 * 0 always shows the fixed card ids 500 to 511. Later pages show records that PackageDeck fetches
 * from the server and parses into its list. OnGUI draws the page arrows and, while a card is
 * zoomed, its description and buy button. OnMouseUp zooms a card in or sends it back, and
 * blockedInput links the two by hiding the arrows while a card is zoomed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PackManager {

	/// <summary>
	/// Serves two roles: the instance built with the public constructor fetches and holds the list,
	/// while instances built from one record each hold a single pack's fields.
	/// </summary>
	public class PackageDeck {
		
		private int id;
		private int price;
		private string title;
		private string image;
		private string description;
		/// <summary>
		/// Only the fetching instance fills this list; instances built from one record keep it
		/// empty.
		/// </summary>
		private List<PackageDeck> listPack = new List<PackageDeck>();

        public PackageDeck () {
			// PackageDeck has no base class, so it borrows the Merchant singleton to run the
			// coroutine. The list stays empty until the server reply arrives and is parsed.
			Merchant.Instance.StartCoroutine (GetPackInDB ());

		}

		private PackageDeck (string data) {
			// An empty record keeps id 0, so SetListPack drops it.
			if (data != string.Empty) {
				// Splitting on a char array cuts at every single ';', and RemoveEmptyEntries drops
				// the empty pieces between them, so ";;;" acts as the separator. For example,
				// "7;;;Text;;;img;;;250" yields id 607, description Text, image img and price 250.
				string[] dataSplit = data.Split (";;;".ToCharArray (), StringSplitOptions.RemoveEmptyEntries);
				Debug.Log(data);
				try {
					// The 600 offset keeps fetched ids clear of the fixed ids 500 to 511.
					// DrawBuyButtons relies on that to reach its list lookup for these packs.
					id = 600 + int.Parse (dataSplit [0]);
					description = separateCharacters (dataSplit [1]);
					image = dataSplit [2];
					price = int.Parse (dataSplit [3]);
				} catch(Exception e) {
					Debug.LogError("ERROR: File PackManager - Class PackageDeck -\n" + e.Message);
					// A record that fails to parse keeps id 0, and SetListPack leaves it out.
					id = 0;
				}
			}
		}

		public int Id {
			get { return id; }
			set { id = value; }
		}
		
		public string Title {
			get { return title; }
			set { title = value; }
		}
		
		public string Image {
			get { return image; }
			set { image = value; }
		}
		
		public string Description {
			get { return description; }
			set { description = value; }
		}
		
		public int Price {
			get { return price; }
			set { price = value; }
		}

		public List<PackageDeck> GetListPack () {
			return listPack;
		}

		private string separateCharacters (string strDes) {
			// Turns each two-character backslash-n sequence from the server text into a real line
			// break for the GUI box.
			return strDes.Replace ("\\n", "\n");
		}

		private void SetListPack (string str) {
			// As with the fields, every '#' is a split point and empty pieces are dropped, so
			// records separated by "###" come out whole.
			string[] dataSplit = str.Split ("###".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < dataSplit.Length; i++) {
				PackageDeck pack = new PackageDeck(dataSplit[i]);
				if (pack.Id != 0)
					listPack.Add(pack);
			}
		}

		private IEnumerator GetPackInDB () {
			string formData = "packs=db\n";
			yield return GameManager.Instance.StartCoroutine(GameManager.Instance.DoPost("iap.php", formData));
			string message = GameManager.Instance.postMessage;
			
			Debug.Log("*** Get All Packs");
			Debug.Log("DB: " + message);
			// A reply without ";;;" is not parsed, and the list stays empty.
			if (message.IndexOf(";;;") != -1)
				SetListPack(message);
		}
		
	}



	/// <summary>
	/// Handed to every card through SetManager.
	/// </summary>
	private GameObject gameObject;
	private const int MAX_CARD_PER_PAGE = 12;
	private List<GameObject> cards = new List<GameObject>();
	private GameObject clickedLastCard;
	private List<int> buttonIndex = new List<int>();
	/// <summary>
	/// Page 0 is the fixed page; page n shows list indices from (n-1)*12.
	/// </summary>
	private int currentPage = 0;
	/// <summary>
	/// Recomputed on every GUI pass in DrawButtons.
	/// </summary>
	private int maxPage = 0;
	/// <summary>
	/// Grid position of the zoomed card, used to send it back.
	/// </summary>
	private Vector3 firstPosition = new Vector3(0, 0, 0);
	private List<PackageDeck> store;
	/// <summary>
	/// Field initializers run before the constructor body, so the fetch starts before DrawCards(0).
	/// </summary>
	public PackageDeck packDeck = new PackageDeck();
	
	/// <summary>
	/// True while a card is zoomed: the page arrows are hidden and other card clicks are ignored.
	/// </summary>
	private bool blockedInput = false;
	private bool isDragged = false;

	public PackManager(GameObject _gameObject) {
		gameObject = _gameObject;
		currentPage = 0;
		DrawCards(currentPage);
	}
	
	public void DrawCards(int indexPage)
	{
		// Each call rebuilds the page from scratch, destroying the old cards, including a zoomed
		// card that is parented to the camera.
		for (int i = 0; i < cards.Count; i++)
		{
			UnityEngine.Object.Destroy(cards[i]);
		}
		cards.Clear();
		buttonIndex.Clear();

		if (indexPage == 0) {
			int id = 500;
			int max = 512;
			// With z outer and x inner, the grid fills row by row: ids 500 to 503 on the first
			// row, then 504 to 507, then 508 to 511.
			for (int z = 1; z <= 3; z++)
			{
				for (int x = 0; x <= 3; x++)
				{
					if (id < max)
					{
						GameObject objCard = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("BasicCard"));
						BasicCard cardScript = objCard.GetComponent<BasicCard>();
						
						// x from 0 to 3 gives columns at 60, 20, -20 and -60. z from
						// 1 to 3 gives rows at -60, 0 and 60.
						objCard.transform.position = new Vector3(60 - x * 40, 1, -120 + z * 60);
						cardScript.SetCard(id);
						cardScript.SetManager(gameObject);
						cards.Add(objCard);
						
						id ++;
						
					}
				}
			}
		} else {
			// Page 1 starts at list index 0, page 2 at index 12.
			int id = (indexPage - 1) * MAX_CARD_PER_PAGE;
			// The grid holds only 12 slots, so the extra +1 never adds a card. With 15 packs, page
			// 1 gets max 13 and places indices 0 to 11; page 2 gets max 15 and places 12 to 14.
			int max = id + MAX_CARD_PER_PAGE <= packDeck.GetListPack().Count ? id + MAX_CARD_PER_PAGE + 1: packDeck.GetListPack().Count;
			for (int z = 1; z <= 3; z++)
			{
				for (int x = 0; x <= 3; x++)
				{
					if (id < max)
					{
						GameObject objCard = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("BasicCard"));
						BasicCard cardScript = objCard.GetComponent<BasicCard>();
						
						// Rows sit 10 units lower than on page 0, at -70, -10 and 50.
						objCard.transform.position = new Vector3(60 - x * 40, 1, -130 + z * 60);
						cardScript.SetCard(packDeck.GetListPack()[id].Id, packDeck.GetListPack()[id].Image);
						cardScript.SetManager(gameObject);
						cards.Add(objCard);
						
						id ++;
						
					}
				}
			}
		}

	}
	
	void DrawNumberOfCard (GameObject card, int number) {
		// Numbers of 10 or more are not drawn.
		if (number >= 10)
			return;
		
		Vector3 position = card.transform.position;
		position.x -= 14;
		position.y += 1;
		position.z -= 21;
		
		GameObject cardNumber =  (GameObject)UnityEngine.Object.Instantiate(Resources.Load("HealNumber"), position, card.transform.rotation);
		// Parenting makes the number follow the card and be destroyed with it.
		cardNumber.transform.parent = card.transform;
		cardNumber.transform.localScale = new Vector3(.5f, 1, .5f);
		ShadowEraCard.SetNumber(cardNumber, number);
	}


	private void DrawButtons()
	{
		int scale = GameManager.GetGUIScale();

		Rect btnLeft = new Rect(45 * scale, Screen.height / 2 - 150 * scale, 25 * scale, 300 * scale);
		Rect btnRight = new Rect(Screen.width - 45 * scale - 25 * scale, Screen.height / 2 - 150 * scale, 25 * scale, 300 * scale);
		if (Screen.width == 480 || Screen.width == 960) {
			// This uses integer arithmetic, and on these two screen widths it replaces the arrows'
			// height and re-centres them vertically.
			btnLeft.height = 480 * scale - Screen.height / 2 - 150 * scale;
			btnLeft.y = (Screen.height - btnLeft.height) / 2;
			btnRight.height = btnLeft.height;
			btnRight.y = btnLeft.y;
		}

		// This works out to ceil(count/12) list pages: 12 packs give 1, 13 give 2. With no packs
		// the value is -1, and no arrow branch matches.
		maxPage = packDeck.GetListPack().Count % MAX_CARD_PER_PAGE == 0 ? packDeck.GetListPack().Count / MAX_CARD_PER_PAGE - 1 : 
				  (packDeck.GetListPack().Count / MAX_CARD_PER_PAGE);
		if (packDeck.GetListPack().Count > 0) maxPage ++;

		// Page 0 gets only a right arrow, middle pages get both, and the last page gets only a
		// left arrow.
		if (currentPage == 0 && maxPage >= 1)
		{
			if (GUI.Button(btnRight, ">", "button_box_arial") && !blockedInput)
			{
				currentPage++;
				DrawCards(currentPage);
			}
		}
		else if (currentPage < maxPage && currentPage > 0)
		{
			if (GUI.Button(btnLeft, "<", "button_box_arial") && !blockedInput)
			{
				currentPage--;
				DrawCards(currentPage);
			}
			if (GUI.Button(btnRight, ">", "button_box_arial") && !blockedInput)
			{
				currentPage++;
				DrawCards(currentPage);
			}
		}
		else if (currentPage==maxPage && currentPage > 0)
		{
			if (GUI.Button(btnLeft, "<", "button_box_arial") && !blockedInput)
			{
				currentPage--;
				DrawCards(currentPage);
			}
		}
	}

	private void DrawBuyButtons () {
		int scale = GameManager.GetGUIScale();

		// Shows the panel only after the zoomed card has stopped moving and is away from its grid
		// spot.
		if (blockedInput && clickedLastCard != null && !sTween.IsMoving(clickedLastCard) && clickedLastCard.transform.position != firstPosition) {
			float offsetX = 34;
			Vector3 posBuyButton = clickedLastCard.transform.position;
			posBuyButton.x -= offsetX / 2;

			Vector3 screenPointBuyButton = Camera.mainCamera.WorldToScreenPoint(posBuyButton);
			// The panel spans from the card's left edge, projected to the screen, to the right
			// edge of the screen, at full height.
			Rect rectArea = new Rect (screenPointBuyButton.x, 0, Screen.width - screenPointBuyButton.x, Screen.height);

			int cardId = clickedLastCard.GetComponent<BasicCard>().cardNumberAndSet;

			string posDescription = string.Empty;
			// Fixed ids 500 to 510 keep this price of 100. Id 511 never gets here, because
			// OnMouseUp opens the crystal panel for it instead of zooming.
			int posPrice = 100;
			if (cardId == 500) {
				posDescription = "15 Card Booster Pack\n\n" +
								 "Includes:\n" +
								 "10 common cards\n" +
								 "3 uncommon cards\n" +
								 "1 rare or epic card\n" +
								 "1 hero\n" +
								 "\n1 in 5 chance of a premium foil card";
			} else if (cardId == 501) {
				posDescription = "Human Warrior Deck\n(Pre-constructed with common cards)\n\n"+
								 "Includes:\n" +
								 "10 Human allies\n" +
								 "10 Warrior abilities\n" +
								 "5 Human abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Human Warrior Heroes";
			} else if (cardId == 502) {
				posDescription = "Human Hunter Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Human allies\n" +
								 "10 Hunter abilities\n" +
								 "5 Human abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Human Hunter Heroes";
			} else if (cardId == 503) {
				posDescription = "Human Mage Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Human allies\n" +
								 "10 Mage abilities\n" +
								 "5 Human abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Human Mage Heroes";
			} else if (cardId == 504) {
				posDescription = "Human Priest Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Human allies\n" +
								 "10 Priest abilities\n" +
								 "5 Human abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Human Priest Heroes";
			} else if (cardId == 505) {
				posDescription = "Human Rogue Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Human allies\n" +
								 "10 Rogue abilities\n" +
								 "5 Human abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Human Rogue Heroes";
			} else if (cardId == 506) {
				posDescription = "Shadow Warrior Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Shadow allies\n" +
								 "10 Warrior abilities\n" +
								 "5 Shadow abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Shadow Warrior Heroes";
			} else if (cardId == 507) {
				posDescription = "Shadow Hunter Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Shadow allies\n" +
								 "10 Hunter abilities\n" +
								 "5 Shadow abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Shadow Hunter Heroes";
			} else if (cardId == 508) {
				posDescription = "Shadow Mage Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Shadow allies\n" +
								 "10 Mage abilities\n" +
								 "5 Shadow abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Shadow Mage Heroes";
			} else if (cardId == 509) {
				posDescription = "Shadow Wulven Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Shadow allies\n" +
								 "10 Wulven abilities\n" +
								 "5 Shadow abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Shadow Wulven Heroes";
			} else if (cardId == 510) {
				posDescription = "Shadow Elemental Deck\n(Pre-constructed with common cards)\n\n" +
								 "Includes:\n" +
								 "10 Shadow allies\n" +
								 "10 Elemental abilities\n" +
								 "5 Shadow abilities\n" +
								 "5 neutral abilities\n" +
								 "2 Shadow Elemental Heroes";
			} else {
				// Finds the fetched pack by its offset id. With no match, the description stays
				// empty and the price stays 100.
				for (int i = 0; i < packDeck.GetListPack().Count; i++) {
					if (packDeck.GetListPack()[i].Id == cardId) {
						posDescription = packDeck.GetListPack()[i].Description;
						posPrice = packDeck.GetListPack()[i].Price;
						break;
					}
				}
			}

			GUILayout.BeginArea (rectArea);
			GUILayout.FlexibleSpace ();
			GUILayout.BeginVertical ();
			// GUI.skin is shared by all drawing, so the alignment is restored right after the box.
			TextAnchor oldAlign = GUI.skin.box.alignment;
			GUI.skin.box.alignment = TextAnchor.MiddleCenter;
			GUILayout.Box (posDescription);
			GUI.skin.box.alignment = oldAlign;
			// The negative space pulls the buy button up so it overlaps the box.
			GUILayout.Space (-25);
			GUILayout.BeginHorizontal ();
			GUILayout.FlexibleSpace ();
			oldAlign = GUI.skin.button.alignment;
			GUI.skin.button.alignment = TextAnchor.MiddleCenter;
			// While the crystal panel is shown, the button is not drawn. While the server is
			// processing, the button is drawn but clicks are ignored.
			if (!Merchant.showingBuyCrystals && GUILayout.Button ("BUY - " + posPrice + "   ", "red") && !GameManager.isServerProcessing) {
				// A balance under 100 opens the crystal panel. Otherwise the purchase goes ahead,
				// and OnOK runs as its callback.
				if (GameManager.GetPlayerShadowCrystals () < 100)
					Merchant.showingBuyCrystals = true;
				else GameManager.PurchasePack (cardId, new GameManager.CallbackFunction (OnOK));
			}
			// A zero-size rect marks the layout position after the button; the offsets place the
			// 16-by-16 crystal icon back over the button.
			Rect iconCrystal = GUILayoutUtility.GetRect (0, 0);
			iconCrystal.x -= 49 * scale;
			iconCrystal.y += 15 * scale;
			iconCrystal.width = 16 * scale;
			iconCrystal.height = 16 * scale;
			GUI.DrawTexture (iconCrystal, Merchant.Instance.shadowCrystalTexture);
			GUI.skin.button.alignment = oldAlign;
			GUILayout.FlexibleSpace ();
			GUILayout.EndHorizontal ();
			GUILayout.EndVertical ();
			GUILayout.FlexibleSpace ();
			GUILayout.EndArea ();
		}
	}

	public void OnBuy () {
		blockedInput = false;
		DrawCards(currentPage);
	}
	
	/// <summary>
	/// Rebuilding the page also clears away the zoomed card, since DrawCards destroys it and
	/// recreates the grid.
	/// </summary>
	public void OnOK () {
		blockedInput = false;
		DrawCards(currentPage);
	}
	
	public void OnGUI()
	{
		GameManager.GetGUISkin ();
		
		if (!blockedInput)
		{
			DrawButtons();
		}

		// Called on every pass; it checks blockedInput itself.
		DrawBuyButtons ();
	}

	public void OnMouseEnter(GameObject card)
	{
	}
	
	public void OnMouseOver(GameObject card)
	{
	}
	
	public void OnMouseDown(GameObject card)
	{
	}

	public void OnMouseDrag (GameObject card) {
	}
	
	public void OnMouseUp(GameObject card)
	{
		// Branches: zoom a card in, return the zoomed card when it is clicked again, or snap back
		// a dragged card.
		if (!blockedInput && !isDragged && !Merchant.showingBuyCrystals)
		{
			if (!sTween.IsMoving(card)) {
				int cardId = card.GetComponent<BasicCard>().cardNumberAndSet;
				// Id 511 opens the crystal panel instead of zooming.
				if (cardId == 511) {
					Merchant.showingBuyCrystals = true;
				} else {
					firstPosition = card.transform.position;
					// Parenting to the camera keeps the zoomed card fixed in view while it moves
					// to the show-card position with x set to -20.
					card.transform.parent = Camera.mainCamera.transform;
					Vector3 zoomPackPos = CameraControl.GetShowCardPos();
					zoomPackPos.x = -20;
	                sTween.moveTo(card, .5f, 0, zoomPackPos);

					blockedInput = true;
					clickedLastCard = card;
				}
			}
		}
		else if (blockedInput && clickedLastCard == card)
		{
			// Waits for the zoom-in tween to finish, so a fast second click cannot send the card
			// back partway.
			if (!sTween.IsMoving(card)) {
				card.transform.parent = null;
                sTween.moveTo(card, .5f, 0, firstPosition);

				blockedInput = false;
			}
		}
		else if (!blockedInput && isDragged) {
            sTween.moveTo(card, .5f, 0, firstPosition);
		}
		
		// Reset on every release, whichever branch ran.
		isDragged = false;
	}
	
	public void OnSwipeLeft(float y)
	{
	}
	
	public void OnSwipeRight(float y)
	{
	}
	
	public void Play(bool isPlay)
	{
		if (isPlay) {
			DrawCards(currentPage);
		} else if (!isPlay) {
			// Removing the cards also clears blockedInput, so the next redraw starts with the
			// arrows shown.
			for (int i = 0; i < cards.Count; i++)
			{
				UnityEngine.Object.Destroy(cards[i]);
			}
			cards.Clear();
			blockedInput = false;
		}
	}
}
