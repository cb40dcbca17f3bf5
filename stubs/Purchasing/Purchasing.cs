// Stand-in for Unity IAP (UnityEngine.Purchasing): there is no billing service here, so every purchase
// answers unpaid; only a test's own call to UnityPurchasing.ApprovePurchase completes one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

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
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
		public ProductType type;
	}

	public class Product
	{
		public ProductDefinition definition;
		public bool availableToPurchase = true;
	}

	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) byStore[s] = id; }
		internal string For(string store) { string id; return byStore.TryGetValue(store, out id) ? id : null; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal List<Product> products = new List<Product>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// This device is an Android one, so the Google Play id is the store's own.
			products.Add(new Product { definition = new ProductDefinition { id = id, type = type, storeSpecificId = storeIDs.For(GooglePlay.Name) ?? id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static Store store;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			store = new Store { listener = listener };
			store.products.all.AddRange(builder.products);
			// The listener hears OnInitialized at once, inside this call; Unity IAP answers it
			// later, once the store has set itself up.
			listener.OnInitialized(store, store);
		}

		/// <summary>For tests only: the store approves the payment for this product and hands it to the listener.</summary>
		public static PurchaseProcessingResult ApprovePurchase(string productId)
		{
			return store.listener.ProcessPurchase(new PurchaseEventArgs(store.products.WithID(productId)));
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			internal IStoreListener listener;
			readonly ProductCollection all = new ProductCollection();
			public ProductCollection products { get { return all; } }
			/// <summary>
			/// Declines at once and inside the call, with no store screen; Unity IAP opens the
			/// store's payment flow and answers later.
			/// </summary>
			public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			/// <summary>
			/// Always reports false here; Unity IAP calls back with whether the restore succeeded.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback(false); }
		}
	}
}
