/*
 * Stand-in for the game's save server, which can't be had: a small HTTP server on 127.0.0.1 that
 * answers WWWRequestHandler's form posts (U user id, S secret, R request type, D data).
 *   R=0 LOAD        answers 0`<data> with the data stored for that user and secret, or 1 when none
 *   R=1 SAVE        stores D for that user and secret and answers 0
 *   R=2 SAVE_STATS  checks that the text before '>' is the SHA-256 digest (lower-case hex, as the
 *                   game's Encryption.EncryptString) of the text after it, stores it, answers 0
 * Anything malformed answers 2. Data is kept in memory while the server runs.
 * Start: dotnet run --project stubs/SaveServer -- PORT
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public class SaveServer {
	readonly HttpListener listener = new HttpListener();
	readonly ConcurrentDictionary<string, string> saves = new ConcurrentDictionary<string, string>();
	readonly ConcurrentDictionary<string, string> stats = new ConcurrentDictionary<string, string>();

	public SaveServer(int port) {
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
	}

	public static void Main(string[] args) {
		SaveServer server = new SaveServer(int.Parse(args[0]));
		server.Start();
		Console.WriteLine("Save server listening on http://127.0.0.1:" + args[0] + "/");
		Task.Delay(-1).Wait();
	}

	public void Start() {
		listener.Start();
		Task.Run(async () => {
			while (listener.IsListening) {
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
				string form = new StreamReader(context.Request.InputStream).ReadToEnd();
				byte[] reply = Encoding.UTF8.GetBytes(Answer(form));
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		});
	}

	public void Stop() {
		listener.Stop();
	}

	string Answer(string form) {
		var fields = System.Web.HttpUtility.ParseQueryString(form);
		string user = fields["U"], secret = fields["S"], data = fields["D"];
		if (string.IsNullOrEmpty(user) || secret == null) return "2";
		string key = user + "\n" + secret;
		switch (fields["R"]) {
			case "0":
				string saved;
				return saves.TryGetValue(key, out saved) ? "0`" + saved : "1";
			case "1":
				if (data == null) return "2";
				saves[key] = data;
				return "0";
			case "2":
				int split = data == null ? -1 : data.IndexOf('>');
				if (split < 0 || data.Substring(0, split) != Digest(data.Substring(split + 1))) return "2";
				stats[key] = data.Substring(split + 1);
				return "0";
		}
		return "2";
	}

	static string Digest(string text) {
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}
}
