// Part of the engine stand-in: the tests' side of the billing stand-in (StandIn.Store) and the reset of the
// network and purchasing statics. Not part of any engine API.
using System.Collections.Generic;

namespace StandIn
{
	public static class Store
	{
		internal static readonly Dictionary<string, string> Receipts = new Dictionary<string, string>();
		// The only way a product gets a receipt (tests only).
		public static void GiveReceipt(string productId, string receipt) { Receipts[productId] = receipt; }
	}

	public static partial class Player
	{
		static partial void ResetNetwork()
		{
			Store.Receipts.Clear();
			UnityEngine.Networking.Net.Generation++;
		}
	}
}
