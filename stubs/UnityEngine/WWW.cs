// Stands in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient (which honours the http_proxy
// variable), file:// URLs and plain paths read from disk. It always finishes, on a worker thread, so isDone is
// reached without the frame loop; on failure error is set and bytes are empty. A frame whose coroutine waits on
// it waits for it (Wait), so answers arrive on a known frame.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly string url;
		readonly Task task;
		volatile bool done;
		public bool isDone { get { return done; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes ?? new byte[0]); } }

		public WWW(string url, WWWForm form = null)
		{
			this.url = url;
			task = Task.Run(() => Fetch(form));
		}
		internal void Wait() { task.Wait(); }

		async Task Fetch(WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else if (!url.Contains("://")) bytes = File.ReadAllBytes(url);
				else
				{
					HttpResponseMessage response;
					if (form == null) response = await client.GetAsync(url);
					else
					{
						var body = new ByteArrayContent(form.data);
						body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
						response = await client.PostAsync(url, body);
					}
					bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				bytes = new byte[0];
				error = (e.InnerException ?? e).Message;
				if (string.IsNullOrEmpty(error)) error = e.GetType().Name;
			}
			done = true;
		}

		public void LoadImageIntoTexture(Texture2D tex) { }
	}

	// Fields sent url-encoded, each value in the encoding given (UTF-8 by default).
	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();
		public void AddField(string fieldName, string value, Encoding e = null)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(Escape(fieldName, Encoding.UTF8)).Append('=').Append(Escape(value, e ?? Encoding.UTF8));
		}
		static string Escape(string s, Encoding e)
		{
			var sb = new StringBuilder();
			foreach (var b in e.GetBytes(s))
				if (char.IsAsciiLetterOrDigit((char)b) || "-_.~".IndexOf((char)b) >= 0) sb.Append((char)b);
				else sb.Append('%').Append(b.ToString("X2"));
			return sb.ToString();
		}
		internal byte[] data { get { return Encoding.ASCII.GetBytes(body.ToString()); } }
	}
}
