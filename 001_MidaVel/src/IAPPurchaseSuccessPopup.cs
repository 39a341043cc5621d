/*
 * Fills the purchase-success popup from its view object. It uppercases the header, parses the
 * product name back into a ProductType, and picks which image shows that product's sprite. Every
 * named product case uses the list image; the default branch uses the pack image. An empty product
 * name hides both images.
 */
using MidaVel;
using MidaVel.IAP;
using MidaVel.PopupMediator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(IAPSprites))]
public class IAPPurchaseSuccessPopup : Popup<IAPPurchaseSuccessPopupVO>
{
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI messageText;

    public Image purchaseList;
    public Image purchasePack;

    [Header("Particles")]
    public ParticleSystem WinParticles;

    public override void Show(IAPPurchaseSuccessPopupVO viewObject)
    {
        base.Show(viewObject);

        SoundManager.Instance.PlaySound("OpenShop", null);

        headerText.text = viewObject.Header.ToUpper();

        if (!string.IsNullOrEmpty(viewObject.pvProduct))
        {
            // Enum.Parse throws ArgumentException for a name that is not a ProductType member.
            // IAPMediator supplies the enum's ToString, so its names round-trip.
            PVIAPProducts.ProductType productType = (PVIAPProducts.ProductType)System.Enum.Parse(typeof(PVIAPProducts.ProductType), viewObject.pvProduct);

            switch (productType)
            {
                case PVIAPProducts.ProductType.FirstTimeOffer:
                case PVIAPProducts.ProductType.DiamondsTier1:
                case PVIAPProducts.ProductType.DiamondsTier2:
                case PVIAPProducts.ProductType.DiamondsTier3:
                case PVIAPProducts.ProductType.DiamondsTier4:
                case PVIAPProducts.ProductType.DiamondsTier5:
                case PVIAPProducts.ProductType.RemoveAds:

                    purchaseList.sprite = GetComponent<IAPSprites>().GetSprite(productType);
                    messageText.text = viewObject.Message;
                    purchasePack.gameObject.SetActive(false);
                    purchaseList.gameObject.SetActive(true);
                    WinParticles.gameObject.SetActive(true);

                    break;
                // Among the declared enum values only NONE reaches here, and GetSprite throws
                // NotSupportedException for it.
                default:

                    purchasePack.sprite = GetComponent<IAPSprites>().GetSprite(productType);
                    purchaseList.gameObject.SetActive(false);
                    purchasePack.gameObject.SetActive(true);
                    WinParticles.gameObject.SetActive(true);

                    break;
            }
        }
        else
        {
            purchaseList.gameObject.SetActive(false);
            purchasePack.gameObject.SetActive(false);
        }

        // Set after the branch so the message also appears when pvProduct is empty.
        messageText.text = viewObject.Message;
    }
}
