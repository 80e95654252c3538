// Part of the engine stand-in (stands in for the engine's web transport behind UnityWebRequest and WWW).
// Real HTTP through HttpClient. A host named in STANDIN_HOSTS (host=127.0.0.1:port,...) is sent to that
// address over plain HTTP; other hosts do not resolve. Local paths and file:// URLs are read from disk.
// Results are handed over on the main thread, inside a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class NetResult
	{
		public long code;
		public byte[] body = Array.Empty<byte>();
		public string error;
		public readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}

	internal static class Net
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		internal static int Generation;   // raised by Player.Reset: answers to older requests are dropped

		internal static void Send(string url, string method, Dictionary<string, string> headers, byte[] body, string contentType, int timeout, Action<NetResult> done)
		{
			int gen = Generation;
			Task.Run(async () =>
			{
				var r = await Fetch(url, method, headers, body, contentType, timeout);
				StandIn.Player.NextFrame(() => { if (gen == Generation) done(r); });
			});
		}

		static async Task<NetResult> Fetch(string url, string method, Dictionary<string, string> headers, byte[] body, string contentType, int timeout)
		{
			var r = new NetResult();
			try
			{
				if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || u.IsFile)
				{
					r.body = File.ReadAllBytes(u != null ? u.LocalPath : url);
					r.code = 200;
					return r;
				}
				string to = (Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "").Split(',').Select(e => e.Split('=', 2))
					.Where(kv => kv.Length == 2 && kv[0].Trim().Equals(u.Host, StringComparison.OrdinalIgnoreCase)).Select(kv => kv[1].Trim()).FirstOrDefault();
				if (to == null) { r.error = "Cannot resolve destination host"; return r; }
				using var req = new HttpRequestMessage(new HttpMethod(method), "http://" + to + u.PathAndQuery);
				if (body != null)
				{
					req.Content = new ByteArrayContent(body);
					if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				foreach (var h in headers ?? new Dictionary<string, string>())
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
					{
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
				using var resp = await s_Client.SendAsync(req, cts.Token);
				r.body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
				r.code = (long)resp.StatusCode;
				foreach (var h in resp.Headers.Concat(resp.Content.Headers)) r.headers[h.Key] = string.Join(", ", h.Value);
				if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
			}
			catch (OperationCanceledException) { r.code = 0; r.error = "Request timeout"; }
			catch (Exception) { r.code = 0; r.error = "Cannot connect to destination host"; }
			return r;
		}
	}
}
