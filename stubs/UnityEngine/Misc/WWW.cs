// Stand-in for UnityEngine's WWW: real HTTP through HttpClient (file:// URLs read from disk), started at construction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Asset bundles are never built here: a download has none.
	public class AssetBundle : Object
	{
	}

	// GET, or POST when postData is given (headers added to the request). When done: bytes/text hold the body;
	// error is null on success, "<code> <reason>" on an HTTP error status, the exception's message when the
	// request failed; responseHeaders has the response headers with upper-case names plus "STATUS"
	// ("HTTP/1.1 200 OK"). Dispose cancels a request still running.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task task;
		byte[] data = new byte[0];
		int waitedFrame = -1;

		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public WWW(string url, byte[] postData = null, Dictionary<string, string> headers = null)
		{
			task = Task.Run(() => Fetch(url, postData, headers));
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					data = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7)));
					return;
				}
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
				}
				if (headers != null)
				{
					foreach (var kv in headers)
					{
						if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
						{
							req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
						}
					}
				}
				using (var resp = await http.SendAsync(req, cancel.Token))
				{
					data = await resp.Content.ReadAsByteArrayAsync();
					string status = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					responseHeaders["STATUS"] = "HTTP/" + resp.Version + " " + status;
					foreach (var h in resp.Headers)
					{
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					foreach (var h in resp.Content.Headers)
					{
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					if (!resp.IsSuccessStatusCode)
					{
						error = status;
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		// A frame in which the game looks at an unfinished download lasts as long as a real frame: the download's
		// wait is real time, so the game's time-outs count real seconds while frames run faster than real time.
		public bool isDone
		{
			get
			{
				if (!task.IsCompleted && waitedFrame != Time.frameCount)
				{
					waitedFrame = Time.frameCount;
					task.Wait(TimeSpan.FromSeconds(EngineHost.FrameStep));
				}
				return task.IsCompleted;
			}
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		}

		// The body decoded as an image (see Texture2D.LoadImage); a body that is no image gives a blank 2x2 texture.
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(data);
				return t;
			}
		}

		public AssetBundle assetBundle
		{
			get { return null; }
		}

		public void Dispose()
		{
			cancel.Cancel();
		}
	}
}
