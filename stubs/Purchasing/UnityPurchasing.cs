// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt: the
// store answers every purchase as unpaid (declined). Only a test's own call to
// StoreStandIn.Approve lets one purchase of a product go through.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
	public enum InitializationFailureReason { AppNotKnown }

	public class ProductDefinition
	{
		internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; }
		public ProductType type { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> _products = new List<Product>();
		public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; }
	}

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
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

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			_products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StoreStandIn(listener);
			store.products._products.AddRange(builder._products.Select(d => new Product(d)));
			// OnInitialized is called at once, inside Initialize; Unity IAP initialises in the
			// background and calls the listener later, once the store has answered.
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store: every purchase is declined unless a test approved it.</summary>
	public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private static readonly HashSet<string> _approved = new HashSet<string>();
		private static readonly HashSet<string> _owned = new HashSet<string>();
		private readonly IStoreListener _listener;

		internal StoreStandIn(IStoreListener listener) { _listener = listener; }

		/// <summary>For tests only: the next purchase of this product is paid.</summary>
		public static void Approve(string productId) => _approved.Add(productId);

		public ProductCollection products { get; } = new ProductCollection();

		public void InitiatePurchase(string productId)
		{
			Product product = products.WithID(productId);
			if (product == null) { _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
			if (!_approved.Remove(productId)) { _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
			if (product.definition.type == ProductType.NonConsumable) _owned.Add(productId);
			// What ProcessPurchase returns is ignored here; Unity IAP keeps a purchase open and
			// hands it back again when the listener answers Pending.
			_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

		public void RestoreTransactions(Action<bool> callback)
		{
			foreach (Product product in products._products.Where(p => _owned.Contains(p.definition.id)))
				_listener.ProcessPurchase(new PurchaseEventArgs(product));
			callback?.Invoke(true);
		}
	}
}
