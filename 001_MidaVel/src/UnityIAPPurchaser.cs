/*
 * The game's side of Unity IAP. Created on first use (and at start-up), it sets up the store with
 * every product of PVIAPProducts and tells the waiting callbacks whether the store is ready. A
 * purchase that the store completes is sent as "purchaseSuccess" (PurchaseEventArgs), a failed one
 * as "purchaseFailed" (PurchaseFailureReason).
 */
using System;
using System.Collections.Generic;
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MidaVel.IAP
{
    /// <summary>
    /// A plain C# singleton, not a MonoBehaviour, that the store calls back as its listener.
    /// </summary>
    public class UnityIAPPurchaser : IStoreListener
    {
        private static UnityIAPPurchaser instance;

        public static UnityIAPPurchaser Instance
        {
            get
            {
                if (instance == null)
                {
                    // The instance is stored before Initialize runs, and store setup finishes
                    // asynchronously through the listener methods below.
                    instance = new UnityIAPPurchaser();
                    instance.Initialize();
                }
                return instance;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void StartStore()
        {
            // Reading Instance here is only to run the getter, so store setup starts after the
            // first scene loads rather than on first use.
            UnityIAPPurchaser started = Instance;
        }

        /// <summary>
        /// controller stays null until OnInitialized; initializeFailed marks the other answer.
        /// Callbacks queue in initializeCallbacks until either arrives.
        /// </summary>
        private IStoreController controller;
        private IExtensionProvider extensions;
        private bool initializeFailed;
        private readonly List<Action<bool>> initializeCallbacks = new List<Action<bool>>();

        private void Initialize()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProducts(PVIAPProducts.MakeFullProductList());
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            return controller != null;
        }

        // Called at once if the store has already answered.
        public void NotifyOnInitialize(Action<bool> callback)
        {
            if (IsInitialized() || initializeFailed)
            {
                // A callback added after a failure gets false at once; one added before any answer
                // waits in the queue.
                callback(IsInitialized());
            }
            else
            {
                initializeCallbacks.Add(callback);
            }
        }

        public Product GetProduct(string productId)
        {
            // Returns null while the store is not ready.
            return IsInitialized() ? controller.products.WithID(productId) : null;
        }

        public void BuyProduct(PVIAPProducts.ProductType productType)
        {
            Product product = GetProduct(PVIAPProducts.IdFromType(productType));
            // This check also covers a store that is not ready, reporting it as
            // ProductUnavailable.
            if (product == null)
            {
                Debug.LogWarning("cant buy " + productType + ", the store does not offer it");
                Notifications.Instance.Dispatch("purchaseFailed", PurchaseFailureReason.ProductUnavailable);
                return;
            }
            controller.InitiatePurchase(product);
        }

        // Restored purchases arrive through ProcessPurchase; the callback runs when the store is done.
        public void RestorePurchases(Action callback)
        {
            if (!IsInitialized())
            {
                Debug.LogWarning("cant restore purchases, the store is not initialized");
                callback();
                return;
            }
            // The Google Play extension's result flag is ignored, so the callback runs whether or
            // not restoring succeeded.
            extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result => callback());
        }

        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // The fields are set before the callbacks run, so IsInitialized is already true inside
            // them.
            this.controller = controller;
            this.extensions = extensions;
            CallInitializeCallbacks(true);
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("IAP initialization failed: " + error);
            initializeFailed = true;
            CallInitializeCallbacks(false);
        }

        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
        {
            Notifications.Instance.Dispatch("purchaseSuccess", e);
            // Complete tells the store the purchase is finished right after the dispatch, so
            // "purchaseSuccess" listeners must grant it while handling this call.
            return PurchaseProcessingResult.Complete;
        }

        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Notifications.Instance.Dispatch("purchaseFailed", failureReason);
        }

        private void CallInitializeCallbacks(bool success)
        {
            // The list is copied and cleared before the calls, so each waiting callback runs once
            // and the list is not changed while it is being iterated.
            List<Action<bool>> callbacks = new List<Action<bool>>(initializeCallbacks);
            initializeCallbacks.Clear();
            foreach (Action<bool> callback in callbacks)
            {
                callback(success);
            }
        }
    }
}
