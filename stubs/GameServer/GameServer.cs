// Stands in for the game's own server: keeps each player's scores and invites and answers the game's
// `cmd` requests; refuses every purchase validation. The game reaches it through the http_proxy setting,
// so it listens on 127.0.0.1 and answers proxy-form requests ("POST http://host/path") for any host: the
// validation by its path, any other request by its `cmd` field.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

public class GameServer
{
	public const string ValidatePath = "/validate.php";
	// path -> answer to the request's form; a test may put its own handler on a path
	public readonly Dictionary<string, Func<NameValueCollection, string>> paths =
		new Dictionary<string, Func<NameValueCollection, string>> { { ValidatePath, f => "NOT PAID" } };
	readonly Dictionary<long, Dictionary<string, int>> scores = new Dictionary<long, Dictionary<string, int>>();
	readonly Dictionary<long, HashSet<long>> invited = new Dictionary<long, HashSet<long>>();
	TcpListener listener;

	public void Start(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Accept();
	}

	public void Stop() { listener.Stop(); }

	async void Accept()
	{
		while (true)
		{
			TcpClient c;
			try { c = await listener.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			_ = Serve(c);
		}
	}

	async Task Serve(TcpClient c)
	{
		using (c)
		using (var s = c.GetStream())
		{
			var r = new StreamReader(s, Encoding.ASCII);
			var line = (await r.ReadLineAsync()).Split(' ');
			int length = 0;
			for (string h; !string.IsNullOrEmpty(h = await r.ReadLineAsync());)
				if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					length = int.Parse(h.Substring(15));
			var body = new char[length];
			for (int n = 0; n < length;)
				n += await r.ReadAsync(body, n, length - n);
			var form = HttpUtility.ParseQueryString(new string(body));
			var path = new Uri(line[1]).AbsolutePath;
			Func<NameValueCollection, string> answer;
			string text = null;
			lock (scores)
				if (paths.TryGetValue(path, out answer))
					text = answer(form);
				else if (form["cmd"] != null)
					text = Command(form);
			Console.WriteLine("GameServer: " + string.Join(" ", line.Take(2)) + " " + HttpUtility.UrlDecode(new string(body)) + " -> " + (text ?? "404"));
			var bytes = Encoding.UTF8.GetBytes(text ?? "");
			var head = Encoding.ASCII.GetBytes((text == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
				"\r\nContent-Type: text/plain\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
			await s.WriteAsync(head, 0, head.Length);
			await s.WriteAsync(bytes, 0, bytes.Length);
		}
	}

	// {fbid, friends, scores} -> {"friends":{id:{"LL-NN":points}}} for the friends it knows;
	// {fbid, invites} -> {"invited":n}, the friends this player had not invited before (a life back each)
	string Command(NameValueCollection form)
	{
		var cmd = JObject.Parse(form["cmd"]);
		var me = (long)cmd["fbid"];
		if (cmd["invites"] != null)
		{
			HashSet<long> mine;
			if (!invited.TryGetValue(me, out mine))
				invited[me] = mine = new HashSet<long>();
			return new JObject { { "invited", cmd["invites"].Count(id => mine.Add((long)id)) } }.ToString(Newtonsoft.Json.Formatting.None);
		}
		scores[me] = cmd["scores"].ToObject<Dictionary<string, int>>();
		var friends = new JObject();
		foreach (var id in cmd["friends"].Select(f => (long)f))
			if (scores.ContainsKey(id))
				friends[id.ToString()] = JObject.FromObject(scores[id]);
		return new JObject { { "friends", friends } }.ToString(Newtonsoft.Json.Formatting.None);
	}

	public static void Main(string[] args)
	{
		var port = int.Parse(args.Length > 0 ? args[0] : "8088");
		new GameServer().Start(port);
		Console.WriteLine("GameServer on 127.0.0.1:" + port + "; start the game with http_proxy=http://127.0.0.1:" + port + ". Ctrl+C stops it.");
		System.Threading.Thread.Sleep(-1);
	}
}
