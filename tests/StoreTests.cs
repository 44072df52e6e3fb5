using System.Collections.Generic;
using UnityEngine;
using Xunit;

// One class: the engine stand-in is static, so the tests run one at a time on a fresh scene.
public class StoreTests {

	const string URL = "http://localhost:8098/";
	/// <summary>
	/// The server is built once for the whole run, and the constructor resets its balance and packs
	/// before each test.
	/// </summary>
	static IapServer server = new IapServer (URL, new string[0]);
	Merchant merchant;

	public StoreTests () {
		Engine.scene.Clear ();
		Merchant.showingBuyCrystals = false;
		server.balance = 0;
		// The first description holds a backslash and an n, which the first test expects to come
		// back as a line break.
		server.packs = new List<string> (new string[] { "1;;;Fire Booster\\n10 fire cards;;;pack_fire;;;150", "2;;;Ice Booster;;;pack_ice;;;200", "3;;;Legends Pack;;;pack_legends;;;300" });
	}

	void Open (string url) {
		new GameObject ("GameManager").AddComponent<GameManager> ().serverURL = url;
		merchant = new GameObject ("Merchant").AddComponent<Merchant> ();
	}

	void Play (string press) {
		Engine.press = press;
		// Frame clears the press, so it acts only in the first of the ten frames, and the rest let
		// coroutines and moves run on.
		for (int i = 0; i < 10; i++)
			Engine.Frame ();
	}

	BasicCard Card (int id) {
		foreach (BasicCard card in Object.FindObjectsOfType (typeof (BasicCard)))
			if (card.cardNumberAndSet == id)
				return card;
		return null;
	}

	void Click (int id) {
		Card (id).gameObject.SendMessage ("OnMouseUp");
		Play (string.Empty);
	}

	List<int> Ids () {
		List<int> ids = new List<int> ();
		foreach (BasicCard card in Object.FindObjectsOfType (typeof (BasicCard)))
			ids.Add (card.cardNumberAndSet);
		return ids;
	}

	string Shown () {
		return string.Join (" | ", Engine.shown);
	}

	Vector3 ZoomPos () {
		Vector3 position = CameraControl.GetShowCardPos ();
		position.x = -20;
		return position;
	}

	[Fact]
	public void OpeningShowsTheTilesThenTheServersPacks () {
		Open (URL);
		// Frame steps only coroutines that existed before it began, so the posts started here go
		// on in the next frame and the list is still empty.
		Engine.Frame ();
		for (int i = 0; i < 12; i++)
			Assert.Equal (new Vector3 (60 - i % 4 * 40, 1, -60 + i / 4 * 60), Card (500 + i).transform.position);
		Assert.Equal (12, Ids ().Count);
		// The same list object is checked again after the next frame, so it is expected to fill in
		// place.
		List<PackManager.PackageDeck> packs = merchant.packManager.packDeck.GetListPack ();
		Assert.Empty (packs);
		Assert.DoesNotContain ("[>]", Engine.shown);

		Engine.Frame ();
		Assert.Equal (3, packs.Count);
		Assert.Equal (601, packs[0].Id);
		Assert.Equal ("Fire Booster\n10 fire cards", packs[0].Description);
		Assert.Equal ("pack_fire", packs[0].Image);
		Assert.Equal (150, packs[0].Price);
		Assert.Contains ("[>]", Engine.shown);
	}

	[Fact]
	public void PagingWalksThroughThirteenPacks () {
		server.packs.Clear ();
		for (int n = 1; n <= 13; n++)
			server.packs.Add (n + ";;;Pack " + n + ";;;image" + n + ";;;" + n * 10);
		Open (URL);
		Play (string.Empty);

		Play (">");
		Assert.Equal (new int[] { 601, 602, 603, 604, 605, 606, 607, 608, 609, 610, 611, 612 }, Ids ().ToArray ());
		// Pack rows start at z -70 and are 60 apart, so 612, in the third row, sits at z 50.
		Assert.Equal (new Vector3 (60, 1, -70), Card (601).transform.position);
		Assert.Equal (new Vector3 (-60, 1, 50), Card (612).transform.position);
		Assert.Equal ("image12", Card (612).image);
		Assert.Equal ("[<] | [>]", Shown ());

		Play (">");
		Assert.Equal (new int[] { 613 }, Ids ().ToArray ());
		Assert.Equal ("[<]", Shown ());

		Play ("<");
		Assert.Equal (12, Ids ().Count);
		Assert.Equal (601, Ids ()[0]);
	}

	[Fact]
	public void ClickZoomsACardAndAClickOnItSendsItBack () {
		Open (URL);
		Play (string.Empty);

		Click (500);
		Assert.Equal (ZoomPos (), Card (500).transform.position);
		Assert.StartsWith ("15 Card Booster Pack", Engine.shown[0]);
		Assert.Equal ("[BUY - 100   ]", Engine.shown[1]);
		Assert.Equal (2, Engine.shown.Count);

		Click (501);
		Assert.Equal (new Vector3 (20, 1, -60), Card (501).transform.position);

		Click (500);
		Assert.Equal (new Vector3 (60, 1, -60), Card (500).transform.position);
		Assert.Equal ("[>]", Shown ());

		Play (">");
		Click (603);
		Assert.Equal (ZoomPos (), Card (603).transform.position);
		Assert.Equal ("Legends Pack | [BUY - 300   ]", Shown ());
	}

	[Fact]
	public void BuyWithoutCrystalsOpensTheCrystalOffer () {
		Open (URL);
		Play (string.Empty);
		Click (500);

		// With 0 crystals against a price of 100, the crystal offer replaces the buy button.
		Play ("BUY");
		Assert.True (Merchant.showingBuyCrystals);
		Assert.DoesNotContain ("[BUY - 100   ]", Engine.shown);
		Assert.Contains ("Shadow Crystals: 0", Engine.shown);
	}

	[Fact]
	public void BuySpendsTheServersCrystalsAndARefusalKeepsThem () {
		server.balance = 250;
		Open (URL);
		Play (string.Empty);
		Click (500);

		Play ("BUY");
		Assert.Equal (150, server.balance);
		Assert.Equal (150, GameManager.GetPlayerShadowCrystals ());
		Assert.Equal (new Vector3 (60, 1, -60), Card (500).transform.position);
		Assert.Equal ("[>]", Shown ());

		Play (">");
		Click (603);
		// Pack 603 costs 300, more than the 150 left, so both balances stay the same and no offer
		// opens.
		Play ("BUY");
		Assert.Equal (150, server.balance);
		Assert.Equal (150, GameManager.GetPlayerShadowCrystals ());
		Assert.False (Merchant.showingBuyCrystals);
	}

	[Fact]
	public void Tile511OpensTheCrystalOfferAndCloseClosesIt () {
		Open (URL);
		Play (string.Empty);

		Click (511);
		Assert.True (Merchant.showingBuyCrystals);
		// The server has no price for 511, unlike tiles 500 to 510.
		Assert.Equal ("[>] | Shadow Crystals: 0 | [Close]", Shown ());
		Click (500);
		Assert.Equal (new Vector3 (60, 1, -60), Card (500).transform.position);

		Play ("Close");
		Assert.False (Merchant.showingBuyCrystals);
	}

	[Fact]
	public void HidingTakesTheCardsAndTheLockAndShowingBringsThePageBack () {
		Open (URL);
		Play (string.Empty);
		Play (">");
		Click (601);

		merchant.enabled = false;
		Play (string.Empty);
		Assert.Empty (Ids ());

		merchant.enabled = true;
		Play (string.Empty);
		// The pack page that was open before hiding returns, and three packs fit on one page, so
		// only [<] shows.
		Assert.Equal (new int[] { 601, 602, 603 }, Ids ().ToArray ());
		Assert.Equal ("[<]", Shown ());
	}

	[Fact]
	public void WithNoServerOnlyTheTilesShow () {
		// Nothing is expected to answer on port 1, so every post fails and no GUI label appears.
		Open ("http://localhost:1/");
		Play (string.Empty);
		Assert.Empty (merchant.packManager.packDeck.GetListPack ());
		Assert.Equal (12, Ids ().Count);
		Assert.Empty (Engine.shown);
	}
}
