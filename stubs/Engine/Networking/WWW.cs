// Part of the engine stand-in (stands in for UnityEngine.WWW): a GET over the stand-in transport in
// Networking/Net.cs, pollable and yieldable (keepWaiting while not done).
using System;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		NetResult m_Result;

		public WWW(string url) { Net.Send(url, "GET", null, null, null, 0, r => m_Result = r); }

		public bool isDone => m_Result != null;
		public string error => m_Result?.error;
		public byte[] bytes => m_Result?.body ?? Array.Empty<byte>();
		public string text => Encoding.UTF8.GetString(bytes);
		public override bool keepWaiting => !isDone;
		public void Dispose() { }   // nothing native to release
	}
}
