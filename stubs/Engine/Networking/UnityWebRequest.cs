// Part of the engine stand-in (stands in for UnityEngine.Networking's UnityWebRequest, its handlers and
// multipart form sections): the members the scripts call, over the stand-in transport in Net.cs.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UploadHandler
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; } = "application/octet-stream";
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
		public string text => data == null ? "" : Encoding.UTF8.GetString(data);
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public interface IMultipartFormSection
	{
		string sectionName { get; }
		byte[] sectionData { get; }
		string fileName { get; }
		string contentType { get; }
	}

	public class MultipartFormFileSection : IMultipartFormSection
	{
		public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
		{
			sectionName = name; sectionData = data; this.fileName = fileName; this.contentType = contentType;
		}
		public string sectionName { get; }
		public byte[] sectionData { get; }
		public string fileName { get; }
		public string contentType { get; }
	}

	public class UnityWebRequest : IDisposable
	{
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		NetResult m_Result;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }   // seconds; 0 = none
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode => m_Result?.code ?? 0;
		public bool isNetworkError => m_Result != null && m_Result.code == 0 && m_Result.error != null;
		public bool isHttpError => responseCode >= 400;

		public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

		public static UnityWebRequest Post(string url, List<IMultipartFormSection> multipartFormSections)
		{
			var form = new MultipartFormDataContent();
			foreach (var s in multipartFormSections)
			{
				var part = new ByteArrayContent(s.sectionData);
				if (s.contentType != null) part.Headers.ContentType = MediaTypeHeaderValue.Parse(s.contentType);
				if (s.fileName != null) form.Add(part, s.sectionName, s.fileName); else form.Add(part, s.sectionName);
			}
			return new UnityWebRequest(url, "POST")
			{
				uploadHandler = new UploadHandlerRaw(form.ReadAsByteArrayAsync().Result) { contentType = form.Headers.ContentType.ToString() },
				downloadHandler = new DownloadHandlerBuffer(),
			};
		}

		/// <summary>
		/// Any name or value is stored here, even after sending, while Unity throws on an empty
		/// name and on a header set after the request has been sent.
		/// </summary>
		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
		public string GetRequestHeader(string name) => m_Headers.TryGetValue(name, out var v) ? v : null;
		public string GetResponseHeader(string name) => m_Result != null && m_Result.headers.TryGetValue(name, out var v) ? v : null;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// Each call sends the request again in this stub, while Unity throws
			// InvalidOperationException when a request that was already sent is sent a second
			// time.
			var op = new UnityWebRequestAsyncOperation();
			Net.Send(url, method, new Dictionary<string, string>(m_Headers), uploadHandler?.data, uploadHandler?.contentType, timeout, r =>
			{
				m_Result = r;
				if (downloadHandler != null) downloadHandler.data = r.body;
				op.Complete();
			});
			return op;
		}

		public void Dispose() { }   // nothing native to release
	}
}
