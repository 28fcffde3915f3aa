// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initialises with the products asked for (plain prices), none owned, and fails every purchase; only a test may mark a product owned (TestStore).
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn.Plugins;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled }

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) byStore[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The modules passed are ignored and a fresh builder is returned.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			return AddProduct(id, type, null);
		}

		/// <summary>
		/// The store-specific IDs are dropped, whereas Unity IAP uses them to map a product to each
		/// store's own ID.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	// The price as the store reports it for the player's country (plain values here).
	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string isoCurrencyCode { get; private set; }

		internal ProductMetadata(string price, string currency) { localizedPriceString = price; isoCurrencyCode = currency; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		// Owned only when a test has called TestStore.MarkOwned for this id.
		public bool hasReceipt { get { return TestStore.IsOwned(definition.id); } }
		public string receipt { get { return hasReceipt ? "{\"Store\":\"StandIn\",\"TransactionID\":\"test-" + definition.id + "\",\"Payload\":\"\"}" : null; } }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// Prices are fixed in USD by product type, whereas Unity IAP reports the localised
			// price the store gives.
			metadata = new ProductMetadata(definition.type == ProductType.Subscription ? "$1.99" : "$0.99", "USD");
		}
	}

	public class ProductCollection
	{
		readonly List<Product> products;

		internal ProductCollection(List<Product> products) { this.products = products; }

		public Product[] all { get { return products.ToArray(); } }

		public Product WithID(string id)
		{
			foreach (Product p in products) if (p.definition.id == id) return p;
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider
	{
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Initialisation always succeeds on the next frame and OnInitializeFailed is never called,
		/// whereas Unity IAP can report a failure to reach the store.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.products);
			Debug.Log("[Store] initialise " + builder.products.Count + " products");
			PluginDriver.NextFrame(() =>
			{
				TestStore.current = store;
				listener.OnInitialized(store, store);
			});
		}
	}

	// For tests only: marks a product owned, as if it had been bought earlier on this account.
	public static class TestStore
	{
		static readonly HashSet<string> owned = new HashSet<string>();
		internal static StandInStore current;

		public static void MarkOwned(string productId)
		{
			owned.Add(productId);
			Debug.Log("[Store] test: " + productId + " owned");
			// A store whose listener object was destroyed (an earlier run) is not told.
			Object gone = current == null ? null : current.listener as Object;
			if (current == null || (!ReferenceEquals(gone, null) && gone == null)) return;
			Product product = current.products.WithID(productId);
			if (product != null) current.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		// Forgets every product marked owned.
		public static void Clear()
		{
			owned.Clear();
		}

		internal static bool IsOwned(string productId) { return owned.Contains(productId); }
	}

	class StandInStore : IStoreController, IExtensionProvider
	{
		internal readonly IStoreListener listener;
		readonly ProductCollection collection;

		internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			List<Product> list = new List<Product>();
			foreach (ProductDefinition d in definitions) list.Add(new Product(d));
			collection = new ProductCollection(list);
		}

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(string productId)
		{
			Product product = collection.WithID(productId);
			InitiatePurchase(product ?? new Product(new ProductDefinition(productId, ProductType.Consumable)));
		}

		/// <summary>
		/// Every purchase fails a frame later and no store dialog appears, unlike Unity IAP. An id
		/// missing from the collection reports ProductUnavailable; any other id reports
		/// PurchasingUnavailable.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			PurchaseFailureReason reason = collection.WithID(product.definition.id) == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PurchasingUnavailable;
			Debug.Log("[Store] purchase " + product.definition.id + " failed: " + reason);
			PluginDriver.NextFrame(() => listener.OnPurchaseFailed(product, reason));
		}
	}
}
