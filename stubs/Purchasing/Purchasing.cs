// Stand-in for the Unity IAP add-on (no store: purchases are declined and nothing is priced, unless a test's TestStore says otherwise).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class StandardPurchasingModule : IPurchasingModule {
		public static StandardPurchasingModule Instance() {
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The module is ignored; the builder only gathers the definitions that Initialize passes
		/// to the store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public class ProductDefinition {
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata {
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product {
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public bool hasReceipt { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection {
		public Product[] all { get; internal set; }

		public Product WithID(string id) {
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; internal set; }
	}

	public static class UnityPurchasing {
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			var store = new Store(listener, builder.products);
			// Always succeeds, even with no products; Unity IAP reports NoProductsAvailable
			// through OnInitializeFailed when it can offer none.
			Host.Later(() => listener.OnInitialized(store, store));
		}
	}

	// Test hook, set only by a test's own call: while pays is true purchases go through; prices gives products their price strings.
	public static class TestStore {
		public static bool pays;
		public static Dictionary<string, string> prices = new Dictionary<string, string>();
		static TestStore() {
			Host.Resetting += () => {
				pays = false;
				prices.Clear();
			};
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions {
		readonly IStoreListener listener;
		public ProductCollection products { get; private set; }

		public Store(IStoreListener listener, List<ProductDefinition> definitions) {
			this.listener = listener;
			products = new ProductCollection { all = definitions.Select(d => {
				string price;
				return new Product { definition = d, availableToPurchase = true, metadata = new ProductMetadata {
					localizedPriceString = TestStore.prices.TryGetValue(d.id, out price) ? price : "", localizedTitle = "", isoCurrencyCode = "" } };
			}).ToArray() };
		}

		public void InitiatePurchase(string productId) {
			InitiatePurchase(products.WithID(productId));
		}

		public void InitiatePurchase(Product product) {
			Host.Later(() => {
				if (product == null || !TestStore.pays) {
					listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString();
				product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + product.transactionID + "\"}";
				product.hasReceipt = true;
				// The returned PurchaseProcessingResult is dropped, so Pending acts like Complete;
				// in Unity IAP a Pending purchase stays open until ConfirmPendingPurchase, which
				// does nothing here.
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			});
		}

		public void ConfirmPendingPurchase(Product product) { }

		public T GetExtension<T>() where T : IStoreExtension {
			return this is T ? (T)(object)this : default(T);
		}

		public void RestoreTransactions(Action<bool> callback) {
			// Always reports true and replays no purchases; an Apple restore calls ProcessPurchase
			// again for each restored product.
			Host.Later(() => { if (callback != null) callback(true); });
		}
	}
}
