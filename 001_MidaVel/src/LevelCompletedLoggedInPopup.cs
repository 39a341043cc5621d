/*
 * Shows the level-complete result to a player who is logged in. Show fills in the voucher ad,
 * hides topbar progress, shows the watch-video button only when an ad service has an ad, and
 * registers DoubleVouchers for "Reward Player". OnShowComplete then counts the earned vouchers up
 * from zero and flies coins to the topbar. A fully watched ad hides the button and dispatches the
 * reward-player event. DoubleVouchers, which listens only between Show and Hide, shows twice the
 * amount and replays the count and coin animations.
 */
using System.Collections;
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using TMPro;
using MidaVel.UIActions;

/// <summary>
/// A view that shows default information about a voucher and a button to show the details + code.
/// </summary>
public class LevelCompletedLoggedInPopup : Popup<LevelCompletedLoggedInPopupVO>, PVAdService.IPlayCallback
{
    /// <summary>
    /// With 5 coins at 8 per second, the SpawnCoins loop runs for 5 / 8 = 0.625 seconds of frame
    /// time.
    /// </summary>
    private const int COINS_TO_SPAWN = 5;
    private const float COINS_PER_SECOND = 8f;

    /// <summary>
    /// This is the voucher view that Show fills with data and that OnVoucherAdClick asks to open
    /// the voucher.
    /// </summary>
    public VoucherAdUI voucherAdUI;
    [SerializeField]
    private PopupButton vouchersButton;
    [SerializeField]
    private PopupButton closeButton;
    [SerializeField]
    private PopupButton nextButton;
    [SerializeField]
    private VoucherAdUI voucherAd;
    [SerializeField]
    private TextMeshProUGUI voucherPoints;
    [SerializeField]
    private TextAnimation vouchersTextAnim;
    [SerializeField]
    private Transform voucherCoin;
    [SerializeField]
    private GameObject LoggedInUI;
    [SerializeField]
    private GameObject voucherCoinPrefab;
    [SerializeField]
    private TextMeshProUGUI adTitle;
    [SerializeField]
    private TextMeshProUGUI adPrice;
    [SerializeField]
    private PopupButton watchVideoButton;

    /// <summary>
    /// Show sets this field, and OnShowComplete and DoubleVouchers read it, so both must run after
    /// Show.
    /// </summary>
    private LevelCompletedLoggedInPopupVO vo;
    
    /// <summary>
    /// Taken from vouchersTextAnim in OnShowComplete; it is null when that object has no Animator.
    /// </summary>
    private Animator textBounceAnim;


    public override void Show(object viewObject)
    {
        base.Show(viewObject);

        // The cast throws InvalidCastException if a view object of any other type is passed in.
        vo = (LevelCompletedLoggedInPopupVO)viewObject;


        IngameTopbar.Instance.SetProgressVisible(false);
        IngameTopbar.Instance.SetVouchersVisible(true);

        voucherPoints.text = "0";
        // This is checked only at show time; ads that become available later do not reveal the
        // button.
        watchVideoButton.gameObject.SetActive(AdService.MelririxService.HasAd(PVAdService.AdFormat.MelririxVideoAd) || AdService.Service.HasAd(PVAdService.AdFormat.RewardedVideo));

        if(vo.voucherData != null)
        {
            voucherAdUI.SetVoucherData(vo.voucherData, VoucherAdService.image);
            
            // Uses the title of the first "en" detail entry; if there is none, the
            // null-conditional gives null instead of throwing.
            adTitle.text = vo.voucherData.details.Find(v => v.language == "en")?.title;
            // "N0" adds group separators and drops decimals, so 12345 shows as "12,345" under an
            // English culture.
            adPrice.text = vo.voucherData.price.ToString("N0");
        }
        else
        {
            adTitle.text = string.Empty;
            adPrice.text = string.Empty;
        }

        // Start riled up music
        SoundManager.Instance.PlayMusic(SoundNames.Music.IngameLoop, 0.5f);

		// Hide removes this registration, so a reward only doubles vouchers while the popup is
		// shown.
		Notifications.Instance.Register("Reward Player", DoubleVouchers);
    }

    protected override void OnShowComplete()
    {
        base.OnShowComplete();
        
        textBounceAnim = vouchersTextAnim.GetComponent<Animator>();
        
        // Counts the label from 0 up to vouchersEarned. The callback triggers the bounce, or logs
        // a warning when the Animator is missing.
        vouchersTextAnim.PlayAnimation(voucherPoints, (int)vo.vouchersEarned, 0, SoundNames.Sounds.CoinPling, 5, 0.001f, () => {
            
            if (textBounceAnim != null)
                textBounceAnim.SetTrigger("Bounce");
            else Debug.LogWarning("Bounce animator for the popup " + gameObject.name + " doesn't exist!");
        }, true);
        
        StartCoroutine(SpawnCoins(COINS_TO_SPAWN, COINS_PER_SECOND));
    }

    public override void Hide()
    {
        Notifications.Instance.Unregister("Reward Player", DoubleVouchers);
        
        base.Hide();
    }

    public override void Awake()
    {
        base.Awake();

        // Both URL actions go through the login and network gate in OnVoucherAdClick.
        availableActions["goToUrl"] = OnVoucherAdClick;
        availableActions["arrow-goToUrl"] = OnVoucherAdClick;
        
        availableActions[closeButton.uiAction] = o => {
            OnCloseClick();
            Debug.Log("Close");
        };
        
        // Next behaves the same as Close: it closes the popup.
        availableActions[nextButton.uiAction] = o =>
        {
            OnCloseClick();
            Debug.Log("Close");
        };
        
        availableActions[vouchersButton.uiAction] = o => {
            PopupUtility.OpenPopup("WebViewPopup", new WebViewPopupVO { Url = WebViewPopupVO.VoucherShopUrl() });
        };

        // The house video when there is one, else AdMob's rewarded video.
        availableActions[watchVideoButton.uiAction] = o => {
            if (AdService.MelririxService.HasAd(PVAdService.AdFormat.MelririxVideoAd))
                AdService.MelririxService.RegisterPlayerCallback(this).PlayAd(PVAdService.AdFormat.MelririxVideoAd);
            else
                AdService.Service.RegisterPlayerCallback(this).PlayAd(PVAdService.AdFormat.RewardedVideo);
        };
    }

    public void OnAdWatched(PVAdService.AdFormat format)
    {
        // Hiding the button allows only one doubling per Show, because Show is what makes it
        // active again.
        watchVideoButton.gameObject.SetActive(false);
        Notifications.Instance.Dispatch(GameTemplate.NotificationIds.GameEvents.RewardPlayer, null);
    }

    public void OnAdClosed(PVAdService.AdFormat format)
    {
        // Unregisters from both services, since the popup does not record which one played the ad.
        AdService.MelririxService.UnregisterPlayerCallback(this);
        AdService.Service.UnregisterPlayerCallback(this);
    }

    public void OnAdWatchStarted(PVAdService.AdFormat format)
    {
    }
	
    public void DoubleVouchers(object payload)
    {
	    // The event carries the original, undoubled amount.
	    Notifications.Instance.DispatchGameEvent(new DoubleVoucherAdWatchedEvent { vouchersEarned = vo.vouchersEarned });

        // For example, 40 earned shows 80, and the animation counts from 40 up to 80.
        uint doubledVouchers = vo.vouchersEarned * 2;
        voucherPoints.text = doubledVouchers.ToString();

        vouchersTextAnim.PlayAnimation(voucherPoints, (int)doubledVouchers, (int)vo.vouchersEarned, SoundNames.Sounds.CoinPling, COINS_TO_SPAWN, 0.001f,
            () => textBounceAnim.SetTrigger("Bounce"), true);

        StartCoroutine(SpawnCoins(COINS_TO_SPAWN, COINS_PER_SECOND));

    }
    
    public void OnVoucherAdClick(object o)
    {
        Debug.Log("Checking if the user is logged in: " + IdentityBackend.Instance.HasPVUser);
	    // The voucher opens only for a logged-in user with network reachability; in every other
	    // case the pre-signup popup opens.
	    if(IdentityBackend.Instance.HasPVUser && Application.internetReachability != NetworkReachability.NotReachable)
	    {
            voucherAdUI.OnVoucherClicked();
	    }
	    else
	    {
	        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "PreSignupPopup" });
        }
    }


    /// <summary>
    /// Spreads coin spawns over frames. Each frame adds rate times deltaTime to a fractional
    /// counter, spawns the whole coins it holds, and keeps the remainder. For example, a counter of
    /// 2.3 spawns two coins and carries 0.3.
    /// </summary>
    private IEnumerator SpawnCoins(int coinsToSpawn, float coinsPerSecond)
    {
        float spawnCounter = 0;
        // i adds up the elapsed deltaTime, so the loop lasts coinsToSpawn / coinsPerSecond seconds
        // at any frame rate.
        for (float i = 0; i < coinsToSpawn / coinsPerSecond; i+=Time.deltaTime)
        {
            spawnCounter += coinsPerSecond*Time.deltaTime;

            // The loop starts at 1 with a strict less-than, so a counter of exactly 1.0 spawns
            // nothing and the floor subtraction then resets it to 0.
            for(var a = 1; a < spawnCounter; a++)
            {
                // Each coin starts at the popup's coin icon and is parented to the topbar.
                GameObject coinsInstance = Instantiate(voucherCoinPrefab, voucherCoin.position, Quaternion.identity, IngameTopbar.Instance.transform);
                Animatable anim = coinsInstance.AddComponent<Animatable>();

                // The coin flies to the topbar's voucher coin, and the completion callback
                // destroys the instance.
                ObjectAnimation flyUp = new AnimateTo(IngameTopbar.Instance.voucherCoin.transform.position, anim, "Animations/UI/voucherCoinFlyUp") {
                    callback = () => Destroy(coinsInstance)
                };
                
                flyUp.Play(this);
            }

            spawnCounter -= Mathf.Floor(spawnCounter);
            yield return null;
        }
        
        // Dispatched once the spawn time has run out, with false as the payload.
        Notifications.Instance.Dispatch("Lock VP Count", false);
    }

}
