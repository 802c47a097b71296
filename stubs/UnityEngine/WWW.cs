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
		Dictionary<string, string> headers = new Dictionary<string, string>();
		AssetBundle bundle;

		public string url { get; }

		public WWW(string url) : this(url, null, null, "GET") { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, "POST") { }
		public WWW(string url, byte[] postData) : this(url, postData, null, "POST") { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, "POST") { }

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
				// Header names upper-cased, plus the status line under "STATUS", as Unity reports them.
				var h2 = new Dictionary<string, string>();
				foreach (var h in resp.Headers.Concat(resp.Content.Headers)) h2[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				h2["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
				headers = h2;
				if (!resp.IsSuccessStatusCode) errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (OperationCanceledException) when (cancel.IsCancellationRequested) { errorText = "Request aborted"; }
			catch (Exception e) { errorText = e.InnerException?.Message ?? e.Message; }
			finally { finished = true; }
		}

		public bool isDone => finished;
		public float progress => finished ? 1f : 0f;
		public float uploadProgress => finished ? 1f : 0f;
		public string error => finished ? errorText : null;
		public byte[] bytes => finished ? data : new byte[0];
		public int bytesDownloaded => finished ? data.Length : 0;
		public string text
		{
			get
			{
				if (!finished) return "";
				var s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public Dictionary<string, string> responseHeaders => finished ? headers : new Dictionary<string, string>();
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
		public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s ?? "");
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
		readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
		readonly string boundary = "standin-" + Guid.NewGuid().ToString("N");
		bool multipart;

		public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			multipart = true;
			fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
		};

		public byte[] data
		{
			get
			{
				if (!multipart)
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.value)))));
				var ms = new MemoryStream();
				void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in fields)
				{
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
					if (f.fileName != null) W("; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime);
					else W("\r\nContent-Type: text/plain; charset=\"utf-8\"");
					W("\r\n\r\n");
					ms.Write(f.value, 0, f.value.Length);
					W("\r\n");
				}
				W("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
