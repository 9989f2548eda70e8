// Stand-in for the game's stat and update server: listens on a localhost port, prints each
// packet posted to /install and /play with whether its SHA-1 holds, and answers
// GET /{game}/version with the version given on the command line (404 when none is given).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

public static class StatServer {
	public static int Main(string[] args) {
		int port = 8650;
		string key = "local-verification-key-0001", latest = null;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			if (args[i] == "--key") key = args[i + 1];
			if (args[i] == "--latest") latest = args[i + 1];
		}
		Start(port, key, latest, Console.Out);
		Console.WriteLine("listening on http://localhost:{0}/", port);
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		return 0;
	}

	public static HttpListener Start(int port, string key, string latest, TextWriter output) {
		var listener = new HttpListener();
		listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
		listener.Start();
		listener.BeginGetContext(OnRequest, Tuple.Create(listener, key, latest, TextWriter.Synchronized(output)));
		return listener;
	}

	static void OnRequest(IAsyncResult result) {
		var state = (Tuple<HttpListener, string, string, TextWriter>)result.AsyncState;
		HttpListenerContext context;
		try {
			context = state.Item1.EndGetContext(result);
		} catch (Exception) {
			return;
		}
		state.Item1.BeginGetContext(OnRequest, state);
		var request = context.Request;
		var response = context.Response;
		string path = request.Url.AbsolutePath;
		if (request.HttpMethod == "POST" && (path == "/install" || path == "/play")) {
			var body = new MemoryStream();
			request.InputStream.CopyTo(body);
			string json;
			bool ok = Check(body.ToArray(), state.Item2, out json);
			state.Item4.WriteLine("POST {0} {1} checksum {2}", path, json, ok ? "ok" : "bad");
		} else if (request.HttpMethod == "GET" && path.EndsWith("/version") && state.Item3 != null) {
			byte[] text = Encoding.UTF8.GetBytes(state.Item3);
			response.OutputStream.Write(text, 0, text.Length);
		} else {
			response.StatusCode = 404;
		}
		response.Close();
	}

	/// <summary>
	/// The packet is the JSON with the key appended, its last 20 bytes overwritten by the SHA-1
	/// of both. Tells whether the checksum holds, and gives the JSON.
	/// </summary>
	public static bool Check(byte[] packet, string key, out string json) {
		int length = Math.Max(0, packet.Length - Encoding.UTF8.GetByteCount(key));
		json = Encoding.UTF8.GetString(packet, 0, length);
		return packet.Length >= 20 && SHA1.HashData(Encoding.UTF8.GetBytes(json + key)).SequenceEqual(packet.Skip(packet.Length - 20));
	}
}
