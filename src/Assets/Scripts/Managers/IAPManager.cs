/*
 * Registers every consumable and non-consumable name from Defaults with Unity IAP as soon as it is
 * constructed, and keeps the controller and extensions handed back on success. Purchases and
 * restores asked for before that, or after a failed start, do nothing. Each purchase is applied in
 * ProcessPurchase and reported Complete at once, so the store treats it as finished.
 */
using Assets.Scripts.GameData;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// The store's purchase flow through Unity IAP, for the consumables and the non-consumable
    /// named in Defaults. A paid consumable adds a pack to the player's stock; "unlockall"
    /// unlocks every creator item.
    /// </summary>
    public class IAPManager : IStoreListener
    {
        private const string UnlockAllProduct = "unlockall";
        private const string UnlockedAllKey = "UnlockedAll";

        private IStoreController _controller;
        private IExtensionProvider _extensions;

        public IAPManager()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string name in Defaults.iapConsumablesNames)
            {
                builder.AddProduct(name, ProductType.Consumable);
            }
            foreach (string name in Defaults.iapNonConsumablesNames)
            {
                builder.AddProduct(name, ProductType.NonConsumable);
            }
            // Initialization answers later through OnInitialized or OnInitializeFailed on this
            // object.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Buys one pack of a consumable, or a non-consumable, by its product name.
        /// </summary>
        public void BuyProduct(string productId)
        {
            if (_controller != null)
            {
                _controller.InitiatePurchase(productId);
            }
        }

        public void OnRestoreClicked()
        {
            if (_extensions != null)
            {
                // Restore uses the Apple extension with no result callback; restored purchases
                // come back through ProcessPurchase like new ones.
                _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(null);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            CustomLogger.LogError("IAP initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string id = e.purchasedProduct.definition.id;
            if (id.Equals(UnlockAllProduct))
            {
                // The unlock is kept in PlayerPrefs, not in the player's data file, and the
                // store's special offer is hidden.
                PlayerPrefs.SetInt(UnlockedAllKey, 1);
                Manager.MainMenu.store.HideSpecial();
            }
            else
            {
                // Every other id is taken as a consumable: each purchase adds StartingIAPAmount to
                // what the player owns, so two packs add it twice.
                Manager.Data.Player.Extras.GetConsumableIAP(id).Owned += Defaults.StartingIAPAmount;
            }
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            CustomLogger.LogWarning("Purchase failed: " + reason);
        }
    }
}
