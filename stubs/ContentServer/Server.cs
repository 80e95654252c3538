// Stand-in for the game's content server and for the issue tracker the test-build bug reporter
// (src/SendJiraImage.cs) posts to. Plain HTTP on 127.0.0.1 only.
//   GET  <path>                                   the file <root>/<path>, 404 when there is none
//   POST rest/api/3/issue                         a new issue: its payload goes to <root>/tracker/<key>/issue.json
//   POST rest/api/3/issue/<key>/attachments       multipart: each file goes to <root>/tracker/<key>/<file name>
//   POST rest/api/3/issue/<key>/comment           the payload goes to <root>/tracker/<key>/comment-<n>.json
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ContentServer
{
	public class Server
	{
		const string IssuePath = "rest/api/3/issue";

		HttpListener m_listener;
		string m_root;
		int m_port;
		readonly object m_lock = new object();

		public string Root => m_root;

		/// <summary>Serves root on 127.0.0.1:port (0 = a free port) and returns the port.</summary>
		public int Start(int port, string root)
		{
			m_root = Path.GetFullPath(root);
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			m_port = port;
			m_listener = new HttpListener();
			m_listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			m_listener.Start();
			Task.Run(Loop);
			return port;
		}

		public void Stop()
		{
			m_listener?.Close();
			m_listener = null;
		}

		async Task Loop()
		{
			var listener = m_listener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
				if (request.HttpMethod == "POST" && path.StartsWith(IssuePath))
					Tracker(request, response, path.Substring(IssuePath.Length).Trim('/'));
				else if (request.HttpMethod == "GET")
					Serve(response, path);
				else
					response.StatusCode = 405;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine($"content server: {request.HttpMethod} {request.Url}: {e.Message}");
				response.StatusCode = 500;
			}
			response.Close();
		}

		void Serve(HttpListenerResponse response, string path)
		{
			var file = Path.GetFullPath(Path.Combine(m_root, path));
			if (!file.StartsWith(m_root + Path.DirectorySeparatorChar) || !File.Exists(file))
			{
				response.StatusCode = 404;
				return;
			}
			var bytes = File.ReadAllBytes(file);
			response.Headers["Last-Modified"] = File.GetLastWriteTimeUtc(file).ToString("R");
			response.ContentType = bytes.Length > 0 && (bytes[0] == '{' || bytes[0] == '[') ? "application/json" : "application/octet-stream";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		// The tracker answers as the issue tracker's REST API does: 401 without basic credentials,
		// 404 for an issue it does not hold, 403 for an attachment upload without its no-check token.
		void Tracker(HttpListenerRequest request, HttpListenerResponse response, string rest)
		{
			var auth = request.Headers["Authorization"];
			// Any header that begins with Basic passes here, while the real tracker also checks
			// the credentials it carries.
			if (auth == null || !auth.StartsWith("Basic "))
			{
				Answer(response, 401, "{\"errorMessages\":[\"no credentials\"]}");
				return;
			}
			var body = ReadBody(request);
			var tracker = Path.Combine(m_root, "tracker");
			if (rest.Length == 0)
			{
				string key;
				lock (m_lock)
				{
					Directory.CreateDirectory(tracker);
					var id = Directory.GetDirectories(tracker).Length + 1;
					key = "BUG-" + id;
					Directory.CreateDirectory(Path.Combine(tracker, key));
					File.WriteAllBytes(Path.Combine(tracker, key, "issue.json"), body);
				}
				var self = $"http://127.0.0.1:{m_port}/{IssuePath}/{key}";
				Answer(response, 201, $"{{\"id\":\"{key.Substring(4)}\",\"key\":\"{key}\",\"self\":\"{self}\"}}");
				return;
			}
			var parts = rest.Split('/');
			var dir = Path.Combine(tracker, parts[0]);
			if (parts.Length != 2 || parts[0].Contains("..") || !Directory.Exists(dir))
			{
				Answer(response, 404, "{\"errorMessages\":[\"Issue does not exist\"]}");
				return;
			}
			if (parts[1] == "attachments")
			{
				if (request.Headers["X-Atlassian-Token"] != "no-check")
				{
					Answer(response, 403, "{\"errorMessages\":[\"XSRF check failed\"]}");
					return;
				}
				var names = SaveParts(request.ContentType, body, dir);
				// Each uploaded file is answered with its filename only, where the real tracker
				// returns a full attachment record with its id, size and more.
				Answer(response, 200, "[" + string.Join(",", names.Select(n => $"{{\"filename\":\"{n}\"}}")) + "]");
			}
			else if (parts[1] == "comment")
			{
				int n;
				lock (m_lock)
				{
					n = Directory.GetFiles(dir, "comment-*.json").Length + 1;
					File.WriteAllBytes(Path.Combine(dir, $"comment-{n}.json"), body);
				}
				// A new comment is answered with only its number as id, unlike the real tracker,
				// which returns the whole comment record.
				Answer(response, 201, $"{{\"id\":\"{n}\"}}");
			}
			else
				Answer(response, 404, "{}");
		}

		static byte[] ReadBody(HttpListenerRequest request)
		{
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		// multipart/form-data: each part with a file name is stored under that name (its folder part dropped).
		static string[] SaveParts(string contentType, byte[] body, string dir)
		{
			var boundary = contentType?.Split(';').Select(s => s.Trim())
				.FirstOrDefault(s => s.StartsWith("boundary="))?.Substring(9).Trim('"');
			if (boundary == null) return new string[0];
			var text = Encoding.Latin1.GetString(body);
			var names = new System.Collections.Generic.List<string>();
			foreach (var part in text.Split("--" + boundary))
			{
				var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (split < 0) continue;
				var match = Regex.Match(part.Substring(0, split), "filename=\"?([^\";\r\n]+)");
				if (!match.Success) continue;
				var name = Path.GetFileName(match.Groups[1].Value);
				var content = part.Substring(split + 4);
				if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
				File.WriteAllBytes(Path.Combine(dir, name), Encoding.Latin1.GetBytes(content));
				names.Add(name);
			}
			return names.ToArray();
		}

		static void Answer(HttpListenerResponse response, int status, string json)
		{
			var bytes = Encoding.UTF8.GetBytes(json);
			response.StatusCode = status;
			response.ContentType = "application/json";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}
