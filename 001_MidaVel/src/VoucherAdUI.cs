/*
 * Fills a voucher card with its image, English title and price, and shows either an afford or a
 * can't-afford splash. It also wires the card's buttons to open the voucher's page in a web view
 * popup, which it asks for through a notification.
 */
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VoucherAdUI : MonoBehaviour {

    [Header("Object Links")]
    public Image HeaderImage;
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Price;
    public List<Button> EnterVoucherButtons;

    [Header("Splash")]
    public GameObject CanAffordSplash;
    public GameObject CantAffordSplash;

    VoucherData voucher;

    public void SetVoucherData(VoucherData data, Sprite image)
    {
        voucher = data;
        HeaderImage.sprite = image;
        // Without an entry of language "en" in data.details the title is left empty.
        Title.text = data.details.Find(v => v.language == "en")?.title;
        Price.text = data.price.ToString("N0");

        // A price equal to the player's points counts as affordable.
        bool canAfford = data.price <= BackendAdapter.Instance.GetPlayer().vp;
        CanAffordSplash.SetActive(canAfford);
        CantAffordSplash.SetActive(!canAfford);

        foreach (Button b in EnterVoucherButtons)
        {
            b.onClick.RemoveListener(OnVoucherClicked);
            b.onClick.AddListener(OnVoucherClicked);
        }
    }

    public void OnVoucherClicked()
    {
        // voucher is set by SetVoucherData, which must run before any click.
        string url = WebViewPopupVO.VoucherUrl(voucher.id);
        // The popup opens through the "OpenPopup" notification, which carries the popup name and a
        // view object holding the URL.
        MidaVel.Plugin.Backend.Notifications.Instance.Dispatch("OpenPopup", 
            new OpenPopupParameters()
            {
                PopupName = "WebViewPopup",
                ViewObject = new WebViewPopupVO()
                {
                    Url = url
                }
            });
    }
}
