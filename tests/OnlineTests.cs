// Job 24: player data online, the scene's WWWRequestHandler against the save server stand-in on a free port.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class OnlineTests {
	/// <summary>
	/// Binding port 0 lets the system choose a free port. The listener is stopped again so that the
	/// test's server can take that port.
	/// </summary>
	static int FreePort() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static WWWRequestHandler Handler(int port) {
		Play.Start();
		WWWRequestHandler handler = WWWRequestHandler.GetInstance();
		handler.requestURL = "http://127.0.0.1:" + port + "/";
		return handler;
	}

	/// <summary>
	/// Each try steps the engine by 0.02 s and sleeps 5 ms, so the background request can finish
	/// and the handler can see it. After 1000 tries the last assertion fails the test.
	/// </summary>
	static void Until(Func<bool> done) {
		for (int i = 0; i < 1000 && !done(); i++) {
			EngineHost.Step(0.02f);
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	[Fact]
	public void ASaveThenALoadGetsTheSavedTextBack() {
		int port = FreePort();
		SaveServer server = new SaveServer(port);
		server.Start();
		WWWRequestHandler handler = Handler(port);
		bool saved = false;
		string loaded = null, failure = null;
		handler.SaveData("saved world", data => saved = true, null, null);
		Until(() => saved);
		handler.LoadData(data => loaded = data, null, reason => failure = reason);
		Until(() => loaded != null);
		Assert.Equal("saved world", loaded);
		// The handler's user id is the one stored under UIDK.
		Assert.Equal(handler.GetUserID(), PlayerPrefs.GetString("UIDK"));

		// With a different stored id the load fails. The reason can be null, so it is replaced to
		// mark the failure.
		PlayerPrefs.SetString("UIDK", "someone else");
		handler.LoadData(data => loaded = data, null, reason => failure = reason ?? "no data");
		Until(() => failure != null);
		server.Stop();
	}

	[Fact]
	public void RequestsThatCannotConnectFailWithTheError() {
		WWWRequestHandler handler = Handler(FreePort());
		string failure = null, emptyFailure = null;
		handler.LoadData(null, null, reason => failure = reason);
		handler.FailRequest(null, null, reason => emptyFailure = reason);
		Until(() => failure != null && emptyFailure != null);
		// Nothing listens on this port, so both requests fail, and failed requests leave the
		// handler's list empty.
		Assert.Empty(handler.requests);
	}

	[Fact]
	public void StatsCarryTheirDigestAndASilentServerTimesOut() {
		int port = FreePort();
		HttpListener silent = new HttpListener();
		silent.Prefixes.Add("http://127.0.0.1:" + port + "/");
		silent.Start();
		string posted = null;
		// Accepts one request, reads its body and never answers, so the later load gets no reply.
		silent.BeginGetContext(result => posted = new StreamReader(silent.EndGetContext(result).Request.InputStream).ReadToEnd(), null);
		WWWRequestHandler handler = Handler(port);
		handler.timeToLife = 0.3f;
		handler.SaveStats("steps=3");
		Until(() => posted != null);
		// The expected D field is the lowercase hex SHA-256 of the UTF-8 stats text, then '>',
		// then the text itself, all URL-encoded.
		string digest = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("steps=3"))).ToLowerInvariant();
		Assert.Contains("D=" + WebUtility.UrlEncode(digest + ">steps=3"), posted);
		Assert.Contains("R=2", posted);

		bool timedOut = false;
		// With timeToLife at 0.3, the unanswered load calls its timeout callback.
		handler.LoadData(null, () => timedOut = true, null);
		Until(() => timedOut);
		silent.Close();
	}
}
