// A stand-in for the game's server page iap.php: it lists the packs, keeps the player's crystal
// balance and takes purchases. Nothing was paid here, so the balance starts at 0; only a test's own
// call sets it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class IapServer {

	public int balance = 0;
	// Each pack is "id;;;description;;;image;;;price".
	public List<string> packs;
	private HttpListener listener = new HttpListener ();

	public IapServer (string prefix, IEnumerable<string> packLines) {
		packs = new List<string> (packLines);
		listener.Prefixes.Add (prefix);
		listener.Start ();
		Thread thread = new Thread (Serve);
		thread.IsBackground = true;
		thread.Start ();
	}

	private void Serve () {
		while (true) {
			HttpListenerContext context = listener.GetContext ();
			string request = new StreamReader (context.Request.InputStream).ReadToEnd ().Split ('\n')[0];
			if (context.Request.Url.AbsolutePath != "/iap.php")
				context.Response.StatusCode = 404;
			byte[] reply = Encoding.UTF8.GetBytes (Answer (request));
			context.Response.OutputStream.Write (reply, 0, reply.Length);
			context.Response.Close ();
		}
	}

	private string Answer (string request) {
		if (request == "packs=db")
			return string.Join ("###", packs);
		if (request == "crystals=db")
			return balance.ToString ();
		int id;
		if (!request.StartsWith ("buy=") || !int.TryParse (request.Substring (4), out id))
			return "ERROR: unknown request";
		int price = id >= 500 && id <= 510 ? 100 : -1;
		foreach (string pack in packs) {
			string[] fields = pack.Split (new string[] { ";;;" }, StringSplitOptions.None);
			if (int.Parse (fields[0]) == id - 600)
				price = int.Parse (fields[3]);
		}
		if (price < 0)
			return "ERROR: unknown pack";
		if (balance < price)
			return "ERROR: not enough crystals";
		balance -= price;
		return balance.ToString ();
	}
}
