/*
 * Maps the game's product enum to store product ids in both directions and builds the product
 * definitions passed to Unity Purchasing. productIds is the single lookup table, and NONE has no
 * entry in it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;

namespace MidaVel.IAP
{
    public class PVIAPProducts
    {
        public enum ProductType
        {
            NONE,
            FirstTimeOffer,
            DiamondsTier1,
            DiamondsTier2,
            DiamondsTier3,
            DiamondsTier4,
            DiamondsTier5,
            RemoveAds
        };

        /// <summary>
        /// Ids must stay unique, since TypeFromId requires exactly one match.
        /// </summary>
        public static readonly Dictionary<ProductType, string> productIds = new Dictionary<ProductType, string>
        {
            {ProductType.FirstTimeOffer, "suppedas_hyperhit"},
            {ProductType.DiamondsTier1, "suppedas_250coins"},
            {ProductType.DiamondsTier2, "suppedas_750coins"},
            {ProductType.DiamondsTier3, "suppedas_1500coins"},
            {ProductType.DiamondsTier4, "suppedas_3100coins"},
            {ProductType.DiamondsTier5, "suppedas_7500coins"},
            {ProductType.RemoveAds, "suppedas_removeads"},
        };

        public static string IdFromType(ProductType product)
        {
            // Throws KeyNotFoundException for NONE.
            return productIds[product];
        }

        public static ProductType TypeFromId(string id)
        {
            // Single throws InvalidOperationException when no entry, or more than one entry, has
            // the id.
            return productIds.Single(o => o.Value == id).Key;
        }

        internal static IEnumerable<ProductDefinition> MakeFullProductList()
        {
            // The full type name is needed because the nested ProductType enum hides the Unity
            // Purchasing type. All seven products, RemoveAds included, are declared Consumable.
            yield return new ProductDefinition(IdFromType(ProductType.FirstTimeOffer), UnityEngine.Purchasing.ProductType.Consumable);
            yield return new ProductDefinition(IdFromType(ProductType.DiamondsTier1), UnityEngine.Purchasing.ProductType.Consumable);
            yield return new ProductDefinition(IdFromType(ProductType.DiamondsTier2), UnityEngine.Purchasing.ProductType.Consumable);
            yield return new ProductDefinition(IdFromType(ProductType.DiamondsTier3), UnityEngine.Purchasing.ProductType.Consumable);
            yield return new ProductDefinition(IdFromType(ProductType.DiamondsTier4), UnityEngine.Purchasing.ProductType.Consumable);
            yield return new ProductDefinition(IdFromType(ProductType.DiamondsTier5), UnityEngine.Purchasing.ProductType.Consumable);
            yield return new ProductDefinition(IdFromType(ProductType.RemoveAds), UnityEngine.Purchasing.ProductType.Consumable);
        }
    }
}
