// Stand-in for the Unity engine API: WWW and WWWForm, making real HTTP requests in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool finished;
		byte[] data = new byte[0];
		string errorText;
		AssetBundle bundle;

		public string url { get; }

		public WWW(string url) : this(url, null, null, "GET") { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, "POST") { }
		public WWW(string url, byte[] postData) : this(url, postData, null, "POST") { }

		WWW(string url, byte[] body, Dictionary<string, string> requestHeaders, string method)
		{
			this.url = url;
			if (body == null) method = "GET";
			Task.Run(() => Run(method, body, requestHeaders));
		}

		async Task Run(string method, byte[] body, Dictionary<string, string> requestHeaders)
		{
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					data = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
					return;
				}
				using var req = new HttpRequestMessage(new HttpMethod(method), url);
				string contentType = "application/x-www-form-urlencoded";
				if (requestHeaders != null)
					foreach (var h in requestHeaders)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				if (body != null)
				{
					req.Content = new ByteArrayContent(body);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using var resp = await client.SendAsync(req, cancel.Token);
				data = await resp.Content.ReadAsByteArrayAsync(cancel.Token);
				if (!resp.IsSuccessStatusCode) errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (OperationCanceledException) when (cancel.IsCancellationRequested) { errorText = "Request aborted"; }
			catch (Exception e) { errorText = e.InnerException?.Message ?? e.Message; }
			finally { finished = true; }
		}

		public bool isDone => finished;
		/// <summary>
		/// Only 0 or 1 in this stub, unlike Unity's WWW, which reports the fraction downloaded
		/// while the request runs.
		/// </summary>
		public float progress => finished ? 1f : 0f;
		public string error => finished ? errorText : null;
		public byte[] bytes => finished ? data : new byte[0];
		public string text
		{
			get
			{
				if (!finished) return "";
				var s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		// The body read as a bundle (see AssetBundle for the format); null on error or empty body.
		public AssetBundle assetBundle
		{
			get
			{
				if (!finished || errorText != null) return null;
				return bundle ??= AssetBundle.FromBytes(data, Path.GetFileNameWithoutExtension(url.Split('?')[0]));
			}
		}

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s ?? "");
		// No cache here: always a fresh download.
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);

		public void Dispose()
		{
			if (!finished) cancel.Cancel();
		}
	}

	public class WWWForm
	{
		readonly List<(string name, string value)> fields = new List<(string, string)>();

		public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));

		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(f.value))));
	}
}
