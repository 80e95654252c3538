// Part of the engine stand-in (stands in for UnityEngine.Purchasing.Security's Apple receipt validation and the
// generated AppleTangle). The stand-in holds no Apple root certificate, so no Apple receipt validates here.
using System;
using System.Security.Cryptography;

namespace UnityEngine.Purchasing.Security
{
	public class AppleInAppPurchaseReceipt
	{
		public string productID;
		public DateTime subscriptionExpirationDate;
	}

	public class AppleReceipt { public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts = Array.Empty<AppleInAppPurchaseReceipt>(); }

	public class AppleValidator
	{
		public AppleValidator(byte[] appleRootCertificate) { }
		public AppleReceipt Validate(byte[] receiptData) => throw new CryptographicException("no Apple root certificate: the receipt does not validate");
	}

	public static class AppleTangle { public static byte[] Data() => Array.Empty<byte>(); }   // no certificate
}
