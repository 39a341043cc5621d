/*
 * Supplies the product table, which maps each PVIAPProducts.ProductType to its IAPProduct details.
 */
using MidaVel.IAP;
using System.Collections.Generic;

public interface IIAPProductData
{
  Dictionary<PVIAPProducts.ProductType, IAPProduct> GetProductData();  
}
