// Stand-in for the app store behind Unity IAP: it sells the configured products and answers every purchase unpaid unless a test sets Paid.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public static class FakeStore
    {
        // Only a test sets this: then a purchase is paid and goes to ProcessPurchase. Otherwise the
        // payment is declined.
        public static bool Paid;

        // The price of every product, in kroner, as a store without a catalogue shows.
        public const decimal PlaceholderPrice = 10m;

        private static readonly CultureInfo Danish = new CultureInfo("da-DK");

        internal static void Initialize(IStoreListener listener, List<ProductDefinition> definitions)
        {
            if (definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            Controller controller = new Controller(listener);
            foreach (ProductDefinition definition in definitions)
            {
                controller.products.Add(new Product(definition, new ProductMetadata(PlaceholderPrice.ToString("0.00", Danish) + " kr.", PlaceholderPrice, "DKK")));
            }
            listener.OnInitialized(controller, controller);
        }

        private class Controller : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
        {
            private readonly IStoreListener listener;

            public Controller(IStoreListener listener)
            {
                this.listener = listener;
                products = new ProductCollection();
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }

                if (!Paid)
                {
                    Debug.Log("FakeStore: payment for " + product.definition.id + " declined");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"FakeStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
                Debug.Log("FakeStore: " + product.definition.id + " paid, transaction " + product.transactionID);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T ? (T)(object)this : default(T);
            }

            // The store keeps no purchases of consumables, so nothing is restored.
            public void RestoreTransactions(Action<bool> callback)
            {
                if (callback != null) callback(true);
            }
        }
    }
}
