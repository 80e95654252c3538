// Part of the engine stand-in (stands in for the in-app purchasing service, UnityEngine.Purchasing): a plain
// billing stand-in, not the service. Initialize answers OnInitialized on a later frame with the configured
// products (one plain default price, no receipts); every purchase answers unpaid (PaymentDeclined) on a later
// frame; restoring succeeds and restores nothing. Only StandIn.Store.GiveReceipt (tests) gives a product a receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Subscription }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined }
	public enum InitializationFailureReason { }   // initializing never fails here

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}
	public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(string productId); }
	public interface IExtensionProvider { T GetExtension<T>(); }
	public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
	public interface IAppleConfiguration { string appReceipt { get; } }
	public interface IGooglePlayConfiguration { void SetPublicKey(string key); }

	public class PurchaseEventArgs { public Product purchasedProduct { get; } }   // never raised: nothing is paid here

	public class ProductDefinition
	{
		internal ProductDefinition(string id) { this.id = id; }
		public string id { get; }
	}

	public class ProductMetadata { public string localizedPriceString { get; } = "$0.99"; }   // one plain default price

	public class Product
	{
		internal Product(ProductDefinition d) { definition = d; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public string receipt => StandIn.Store.Receipts.TryGetValue(definition.id, out var r) ? r : null;
		public bool hasReceipt => !string.IsNullOrEmpty(receipt);
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class IDs : IEnumerable
	{
		readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();   // store -> store-specific id
		public void Add(string id, params string[] stores) { foreach (var s in stores) m_Ids[s] = id; }
		public IEnumerator GetEnumerator() => m_Ids.GetEnumerator();
	}

	public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			m_Products.RemoveAll(p => p.id == id);
			m_Products.Add(new ProductDefinition(id));
			return this;
		}
		public T Configure<T>() => (T)(object)new StoreSide(null, null);
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StoreSide(listener, builder.m_Products.Select(d => new Product(d)).ToArray());
			StandIn.Player.NextFrame(() => listener.OnInitialized(store, store));
		}
	}

	// The store's side: controller, extensions and configuration in one.
	internal sealed class StoreSide : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration, IGooglePlayConfiguration
	{
		readonly IStoreListener m_Listener;
		internal StoreSide(IStoreListener listener, Product[] products) { m_Listener = listener; this.products = new ProductCollection(products); }
		public ProductCollection products { get; }
		public void InitiatePurchase(string productId)
		{
			var p = products.WithID(productId);
			StandIn.Player.NextFrame(() => m_Listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined));
		}
		public T GetExtension<T>() => (T)(object)this;
		public void RestoreTransactions(Action<bool> callback) { StandIn.Player.NextFrame(() => callback(true)); }
		public string appReceipt => null;   // no receipts
		public void SetPublicKey(string key) { }
	}
}
