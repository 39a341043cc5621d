/*
 * One in-app product: the Purchase reward it grants, its success text, an inventory ID and a
 * per-player key.
 */
using MidaVel.GameTemplate.Logic;

public struct IAPProduct
{  
  public Purchase reward;
  public string PurchaseSuccessString;
  public string InventoryId;
  public string UniquePlayerKey;
}
