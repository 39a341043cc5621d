/*
 * Fills one shop entry for an in-app product. It ties the entry's button to the popup's purchase
 * handler, then sets the image, the store price, the coin count or title, and the sale and free
 * labels. Label text comes from per-product switch methods, and the sale label then picks fixed
 * positions for the coin texts. SetupView needs a controller with an availableActions dictionary
 * and a purchaser that can look up the product's id.
 */
using System.Globalization;
using MidaVel.IAP;
using MidaVel.GameTemplate.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IAPGUIItem : MonoBehaviour
{
    [SerializeField]
    private PopupButton button;
    [SerializeField]
    private Image productImage;
    [SerializeField]
    private TextMeshProUGUI priceText;
    [SerializeField]
    private TextMeshProUGUI coinsText;
    [SerializeField]
    private TextMeshProUGUI gratisText;
    [SerializeField]
    private TextMeshProUGUI saleText;
    [SerializeField]
    private TextMeshProUGUI GoldCoin;

    public void SetupView(IAPPurchasePopup controller, PVIAPProducts.ProductType product, Sprite sprite)
    {
        // The action key is the product's enum name after a prefix, for example buy.RemoveAds. The
        // indexer assignment replaces any handler already stored under that key, and the lambda
        // captures this product for the click.
        button.uiAction = "buy." + product;
        controller.availableActions[button.uiAction] = o => controller.OnScrollItemClicked(product);
        
        if (productImage)
            productImage.sprite = sprite;
        if (priceText)
            priceText.text = UnityIAPPurchaser.Instance.GetProduct(PVIAPProducts.IdFromType(product)).metadata.localizedPriceString;

        var item = IAPMediator.GetPurchaseReward(product);
        if (coinsText)
        {
            // For remove-ads the title takes the coin label's place and the coin caption is
            // blanked instead of showing a count.
            if(product == PVIAPProducts.ProductType.RemoveAds)
            {
                coinsText.text = GetTitle(product);
                GoldCoin.text = string.Empty;
            }
            else
            {
                // Danish culture groups thousands with periods, so a reward of 25000 coins reads
                // 25.000.
                coinsText.text = item.inventory.GetCount("coins").ToString("N0", new CultureInfo("da-DK"));
            }

        }
            
        if (saleText)
        {
            saleText.text = GetOnSaleNumber(product).ToUpper();
        }

        if (gratisText)
        {
            gratisText.text = GetFree(product);
        }

        //Logic: Dynamically change coins size and positions: //
        if (saleText.text == string.Empty)
        {
            // GetOnSaleNumber returns an empty sale label for DiamondsTier1 and any other unlisted
            // product, and that moves both texts to fixed local positions. The 50% label of
            // FirstTimeOffer matches neither branch and keeps the prefab's positions.
            coinsText.rectTransform.localPosition = new Vector3(-76.07f, 5.4502f, 0);
            GoldCoin.rectTransform.localPosition = new Vector3(10.355f, -40.15002f, 0);
        }
        else if (saleText.text != "50%")
        {
            // The labels 10%, 15%, 20% and 40% use a second pair of fixed positions.
            coinsText.rectTransform.localPosition = new Vector3(-85.3f, 42f, 0);
            GoldCoin.rectTransform.localPosition = new Vector3(10.355f, -3.43f, 0);
        }
    }

    /// <summary>
    /// SetupView reaches this only for RemoveAds. Any product not listed here throws
    /// NotImplementedException.
    /// </summary>
    private string GetTitle(PVIAPProducts.ProductType product)
    {
        switch (product)
        {
            case PVIAPProducts.ProductType.FirstTimeOffer:
                return "Ok mange diamanter";
            case PVIAPProducts.ProductType.DiamondsTier1:
                return "Mange diamanter";
            case PVIAPProducts.ProductType.DiamondsTier2:
                return "Endu flere mange diamanter";
            case PVIAPProducts.ProductType.DiamondsTier3:
                return "Så mange diamanter at du ikke kan se dem";
            case PVIAPProducts.ProductType.DiamondsTier4:
                return "Så mange diamanter at du ikke kan se dem..........";
            case PVIAPProducts.ProductType.DiamondsTier5:
                return "Så mange diamanter at du ikke kan se dem.................";
            case PVIAPProducts.ProductType.RemoveAds:
                return "Fjern reklamer";
            default:
                throw new System.NotImplementedException("title is not implemented for this product: " + product);
        }
    }

    /// <summary>
    /// The returned label both fills the sale text and selects the coin layout in SetupView, so
    /// changing a value here also moves the texts.
    /// </summary>
    private string GetOnSaleNumber(PVIAPProducts.ProductType product)
    {
        switch (product)
        {
            case PVIAPProducts.ProductType.FirstTimeOffer:
                return "50%";
            case PVIAPProducts.ProductType.DiamondsTier2:
                return "10%";
            case PVIAPProducts.ProductType.DiamondsTier3:
                return "15%";
            case PVIAPProducts.ProductType.DiamondsTier4:
                return "20%";
            case PVIAPProducts.ProductType.DiamondsTier5:
                return "40%";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Unlisted products throw, which stops SetupView after the coin and sale texts are set but
    /// before the layout step.
    /// </summary>
    private string GetFree(PVIAPProducts.ProductType product)
    {
        switch (product)
        {
            case PVIAPProducts.ProductType.DiamondsTier1:
                return string.Empty;
            case PVIAPProducts.ProductType.DiamondsTier2:
                return "gratis";
            case PVIAPProducts.ProductType.DiamondsTier3:
                return "gratis";
            case PVIAPProducts.ProductType.DiamondsTier4:
                return "gratis";
            case PVIAPProducts.ProductType.DiamondsTier5:
                return "gratis";
            case PVIAPProducts.ProductType.FirstTimeOffer:
                return "gratis";
            case PVIAPProducts.ProductType.RemoveAds:
                return string.Empty;
            default:
                throw new System.NotImplementedException("title is not implemented for this product: " + product);
        }
    }

    /// <summary>
    /// Returns one shared label for the six listed products and throws for any other, including
    /// RemoveAds.
    /// </summary>
    private string GetOnCoinsText(PVIAPProducts.ProductType product)
    {
        switch (product)
        {
            case PVIAPProducts.ProductType.DiamondsTier1:
                return "Mønter";
            case PVIAPProducts.ProductType.DiamondsTier2:
                return "Mønter";
            case PVIAPProducts.ProductType.DiamondsTier3:
                return "Mønter";
            case PVIAPProducts.ProductType.DiamondsTier4:
                return "Mønter";
            case PVIAPProducts.ProductType.DiamondsTier5:
                return "Mønter";
            case PVIAPProducts.ProductType.FirstTimeOffer:
                return "Mønter";
            default:
                throw new System.NotImplementedException("title is not implemented for this product: " + product);
        }
    }
}
