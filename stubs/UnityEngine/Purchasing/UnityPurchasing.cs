// Stand-in for Unity IAP: a billing service that initialises, declines every payment and restores nothing, except products a test marked bought.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; } = "";
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get; internal set; } = true;
		public string receipt { get; internal set; }

		public bool hasReceipt
		{
			get { return receipt != null; }
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }

		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing
	{
		static readonly HashSet<string> boughtByTest = new HashSet<string>();
		static readonly Queue<Action> pending = new Queue<Action>();

		[ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += () =>
			{
				for (int count = pending.Count; count > 0; count--)
				{
					pending.Dequeue()();
				}
			};
			EngineHost.WorldReset += () =>
			{
				boughtByTest.Clear();
				pending.Clear();
			};
		}

		// Test-only: the billing stand-in then treats this product as paid. Nothing in the game or the host calls it.
		public static void MarkBoughtForTest(string productId)
		{
			boughtByTest.Add(productId);
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, builder.products.Select(d => new Product { definition = d }).ToArray());
			foreach (Product p in store.products.all.Where(p => boughtByTest.Contains(p.definition.id)))
			{
				Paid(p);
			}
			pending.Enqueue(() => listener.OnInitialized(store, store));
		}

		static void Paid(Product product)
		{
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"test-" + product.definition.id + "\",\"Payload\":\"\"}";
		}

		// Answers arrive on a later frame, as a store dialog would.
		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;

			public Store(IStoreListener listener, Product[] all)
			{
				this.listener = listener;
				products = new ProductCollection { all = all };
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				pending.Enqueue(() =>
				{
					if (product == null || !products.all.Contains(product))
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					}
					else if (boughtByTest.Contains(product.definition.id))
					{
						Paid(product);
						listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
					}
					else
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					}
				});
			}

			public void InitiatePurchase(string productId)
			{
				InitiatePurchase(products.WithID(productId));
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return (T)(object)this;
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				pending.Enqueue(() =>
				{
					foreach (Product p in products.all.Where(p => boughtByTest.Contains(p.definition.id)))
					{
						Paid(p);
						listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
					}
					callback(true);
				});
			}
		}
	}
}
