/*
 * The store's receipt of a purchase, sent to the server with IAPPurchaseEvent.
 */
namespace MidaVel.GameTemplate.Logic
{
    public struct IAPReceipt
    {
        public string productId;
        public bool hasReceipt;
        public string receipt;
    }
}
