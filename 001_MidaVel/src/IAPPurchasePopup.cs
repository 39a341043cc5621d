/*
 * Shows the shop popup and drives it through a small connection state machine. It starts in
 * Connecting and moves to Connected or FailedConnect when the purchaser reports initialization;
 * each of these states shows one of three child objects. The first time Connected is applied, the
 * item list is built once from the player's purchase flags: the hidden template items are reused
 * for the first entries and clones are made for the rest. Item clicks reach OnScrollItemClicked,
 * which starts a purchase. While shown, the popup listens for IAPMediator's PurchaseProductSuccess
 * and removes one-time products as they are bought.
 */
using MidaVel;
using MidaVel.IAP;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(IAPSprites))]
public class IAPPurchasePopup : Popup
{
    /// <summary>
    /// NONE is the field default, so the first SetState call in Start always passes the equality
    /// check.
    /// </summary>
    private enum States { NONE, Connecting, Connected, FailedConnect }

    [SerializeField] private TextMeshProUGUI header;
    [SerializeField] private PopupButton closeButton;

    [SerializeField] private IAPGUIItem firstTimeOfferPrefab;
    [SerializeField] private IAPGUIItem listItemPrefab;

    [SerializeField] private GameObject shopGameObj;
    [SerializeField] private GameObject connectingGameObj;
    [SerializeField] private GameObject failedConnectGameObj;

    /// <summary>
    /// Guards SetupShopView so the dictionary and the cloned items are built only once, even if
    /// Connected is applied again or Show runs again.
    /// </summary>
    private bool isSetup;
    private States currentState;

    private Dictionary<PVIAPProducts.ProductType, IAPGUIItem> allIapItems;
    private IAPSprites sprites;

    public override void Awake()
    {
        base.Awake();
        this.sprites = GetComponent<IAPSprites>();
    }

    void Start()
    {
        // The templates stay hidden until MakeView or MakePacksView configures and activates them.
        firstTimeOfferPrefab.gameObject.SetActive(false);
        listItemPrefab.gameObject.SetActive(false);
        SetState(States.Connecting);

        UnityIAPPurchaser.Instance.NotifyOnInitialize(OnIapInitialized);
        availableActions[closeButton.uiAction] = o => OnCloseClick();
        header.text = NonLocalizedStrings.IAPShopHeader;
    }

    void OnIapInitialized(bool success)
    {
        if (success)
        {
            SetState(States.Connected);
        }
        else
        {
            SetState(States.FailedConnect);
        }
    }

    public override void Show(object viewObject)
    {
        base.Show(viewObject);
        // Adds 5 to the canvas sorting order on every Show, which raises this popup above canvases
        // with a lower order.
        GetComponent<Canvas>().sortingOrder += 5;

        SoundManager.Instance.PlaySound("OpenShop", null);

        // Paired with Unregister in Hide, so the handler only runs while the popup is shown.
        Notifications.Instance.Register(IAPMediator.NotificationIds.PurchaseProductSuccess, OnPurchaseSuccess);
        UpdateViewState();
    }

    public override void Hide()
    {
        base.Hide();
        Notifications.Instance.Unregister(IAPMediator.NotificationIds.PurchaseProductSuccess, OnPurchaseSuccess);
    }

    void SetState(States newState)
    {
        // A repeated report of the same state is ignored.
        if (this.currentState == newState) { return; }
        this.currentState = newState;
        UpdateViewState();
    }

    void UpdateViewState()
    {
        // All panels are hidden first, so the NONE state leaves every panel hidden.
        shopGameObj.SetActive(false);
        connectingGameObj.SetActive(false);
        failedConnectGameObj.SetActive(false);

        if (currentState == States.Connected)
        {
            shopGameObj.SetActive(true);
            if (!isSetup)
            {
                SetupShopView();
            }
        }
        else if (currentState == States.Connecting)
        {
            connectingGameObj.SetActive(true);
        }
        else if (currentState == States.FailedConnect)
        {
            failedConnectGameObj.SetActive(true);
        }
    }

    public void SetupShopView()
    {
        // A fresh dictionary each call. Add in the builders throws ArgumentException if a product
        // appears twice.
        allIapItems = new Dictionary<PVIAPProducts.ProductType, IAPGUIItem>();
        MakePacksView(MakePacksProductList());
        MakeView(listItemPrefab, MakeListProductList());
        isSetup = true;

        Player player = BackendAdapter.Instance.GetPlayer();

        // RemoveProductFromScrollView does nothing for products not in the dictionary, so these
        // checks are harmless when the list builders have already skipped the item.
        if (player.boughtIapFirstTime)
        {
            RemoveProductFromScrollView(PVIAPProducts.ProductType.FirstTimeOffer);
        }

        if(player.hasBoughtAdFree)
        {
            RemoveProductFromScrollView(PVIAPProducts.ProductType.RemoveAds);
        }

        StartCoroutine(RebuildLayout());
    }

    IEnumerator RebuildLayout()
    {
        //menu needs to building in the next frame to update layout correctly
        yield return null;
        var scrollRect = shopGameObj.GetComponent<ScrollRect>();

        if (scrollRect == null)
        {
            Debug.LogError("cant find scroll rect");
        }

        LayoutRebuilder.MarkLayoutForRebuild(scrollRect.content);
    }

    void MakePacksView(IEnumerable<PVIAPProducts.ProductType> packsList)
    {
        foreach (var pack in packsList)
        {
            IAPGUIItem createdPrefab = GetPackItemPrefab(pack);
            createdPrefab.SetupView(this, pack, sprites.GetSprite(pack));
            createdPrefab.gameObject.SetActive(true);
            allIapItems.Add(pack, createdPrefab);
        }
    }

    IAPGUIItem GetPackItemPrefab(PVIAPProducts.ProductType product)
    {
        if (product == PVIAPProducts.ProductType.FirstTimeOffer)
        {
            return firstTimeOfferPrefab;
        }

        // Only FirstTimeOffer has a pack template; any other pack throws.
        throw new System.NotImplementedException("no prefab for pack defined");
    }

    void MakeView(IAPGUIItem prefab, IEnumerable<PVIAPProducts.ProductType> productList)
    {
        // The first product configures the template object itself, and later products get clones.
        // With the six list products, DiamondsTier1 uses listItemPrefab and the other five are
        // clones placed under the same parent.
        IAPGUIItem createdPrefab = prefab;

        foreach (var product in productList)
        {
            if (createdPrefab == null)
            {
                createdPrefab = InstantiateScrollItem(prefab);
            }

            createdPrefab.SetupView(this, product, sprites.GetSprite(product));
            createdPrefab.name = product.ToString();
            createdPrefab.gameObject.SetActive(true);

            allIapItems.Add(product, createdPrefab);
            createdPrefab = null;
        }
    }

    IAPGUIItem InstantiateScrollItem(IAPGUIItem prefab)
    {
        // Instantiated without a parent and then reparented. SetParent keeps the world transform
        // by default, so scale and position are reset to local defaults afterwards.
        IAPGUIItem item = Instantiate(prefab);
        item.transform.SetParent(prefab.transform.parent);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;

        return item;
    }

    IEnumerable<PVIAPProducts.ProductType> MakePacksProductList()
    {
        Player player = BackendAdapter.Instance.GetPlayer();

        if(!player.iapPurchasses.firstTimeOfferBought)
        {
            yield return PVIAPProducts.ProductType.FirstTimeOffer;
        }
    }

    IEnumerable<PVIAPProducts.ProductType> MakeListProductList()
    {
        yield return PVIAPProducts.ProductType.DiamondsTier1;
        yield return PVIAPProducts.ProductType.DiamondsTier2;
        yield return PVIAPProducts.ProductType.DiamondsTier3;
        yield return PVIAPProducts.ProductType.DiamondsTier4;
        yield return PVIAPProducts.ProductType.DiamondsTier5;

        Player player = BackendAdapter.Instance.GetPlayer();

        // RemoveAds is listed only while the player's noAdsBought flag is false.
        if (!player.iapPurchasses.noAdsBought)
        {
            yield return PVIAPProducts.ProductType.RemoveAds;
        }
    }

    public void OnScrollItemClicked(PVIAPProducts.ProductType product)
    {
        // Reachability is checked before the store state, so an offline device gets the internet
        // message rather than the store message.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessagePopup.ShowMessagePopup("Forbindelse til internettet mislykkedes");
            Debug.LogWarning("cant buy no internet");
            return;
        }

        if (!UnityIAPPurchaser.Instance.IsInitialized())
        {
            MessagePopup.ShowMessagePopup("Forbindelse til butikken mislykkedes. Kontroller din internetforbindelse");
            Debug.LogWarning("cant buy not initialized");
            return;
        }

        UnityIAPPurchaser.Instance.BuyProduct(product);
    }

    void OnPurchaseSuccess(System.Object payload)
    {
        // The payload is the boxed ProductType that IAPMediator dispatches with
        // PurchaseProductSuccess. Diamond tiers stay listed after purchase.
        PVIAPProducts.ProductType product = (PVIAPProducts.ProductType)payload;

        if (product == PVIAPProducts.ProductType.FirstTimeOffer)
        {
            RemoveProductFromScrollView(PVIAPProducts.ProductType.FirstTimeOffer);
        }

        if(product == PVIAPProducts.ProductType.RemoveAds)
        {
            RemoveProductFromScrollView(PVIAPProducts.ProductType.RemoveAds);
        }
    }

    bool IsOneTimeBuy(PVIAPProducts.ProductType product)
    {
        return product == PVIAPProducts.ProductType.FirstTimeOffer || product == PVIAPProducts.ProductType.RemoveAds;
    }

    void RemoveProductFromScrollView(PVIAPProducts.ProductType type)
    {
        IAPGUIItem product;

        if (allIapItems.TryGetValue(type, out product))
        {
            // Removing the entry before destroying the item makes a later call for the same
            // product a no-op.
            allIapItems.Remove(type);
            Destroy(product.gameObject);
        }
    }
}
