/*
 * Runs the settings screen. OnEnable adds the button listeners and the toggle notification
 * handlers, and OnDisable removes them. Awake registers the identity and restore handlers for the
 * object's whole life, and OnDestroy removes them. The sound and music buttons dispatch the
 * inverted stored flag, and this popup's handlers update sprites and labels from that payload. The
 * login button logs out when a user exists and opens the pre-signup popup when one does not.
 */
using System;
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class SettingsPopup : Popup
{
    [Header("Buttons")]
    [SerializeField]
    private Button closeButton = null;
    [SerializeField]
    private Button pvButton = null;
    [SerializeField]
    private Button soundButton = null;
    [SerializeField]
    private Button musicButton = null;
    [SerializeField]
    private Button instructionButton = null;
    [SerializeField]
    private Button supportButton = null;
    [SerializeField]
    private Button rulesButton = null;
    [SerializeField]
    private Button dataButton = null;
    [SerializeField]
    private Button restoreButton = null;
    [SerializeField]
    private Button creditsButton = null;
    
    [Header("Text")]
    [SerializeField]
    private TextMeshProUGUI pvButtonText = null;
    [SerializeField]
    private TextMeshProUGUI soundButtonText = null;
    [SerializeField]
    private TextMeshProUGUI musicButtonText = null;
    [SerializeField]
    private TextMeshProUGUI userIdText = null;
    [SerializeField]
    private TextMeshProUGUI versionText = null;
    
    [Header("Misc. References")]
    [SerializeField]
    private Image soundImage = null;
    [SerializeField]
    private Image musicImage = null;
    [SerializeField]
    private Sprite musicOn = null;
    [SerializeField]
    private Sprite musicOff = null;
    [SerializeField]
    private Sprite soundOn = null;
    [SerializeField]
    private Sprite soundOff = null;
    
    [Header("Settings")]
    [SerializeField]
    private bool hasRestorePurchases = false;
    

    public override void Awake()
    {
        base.Awake();
        // When restore is turned off, Awake destroys the restore button's parent object, which
        // removes the button along with it.
        if (!hasRestorePurchases)
            Destroy(restoreButton.transform.parent.gameObject);

        // Registered in Awake instead of OnEnable, so identity and restore updates still reach the
        // popup while it is disabled.
        Notifications.Instance.Register("PurchasesRestored", OnPurchasesRestored);
        Notifications.Instance.Register("IdentityCreated", SetLoginButtonText);
        Notifications.Instance.Register("IdentityCreated", UpdatePlayerInfoText);
    }

    private void OnDestroy()
    {
        Notifications.Instance.Unregister("PurchasesRestored", OnPurchasesRestored);
        Notifications.Instance.Unregister("IdentityCreated", SetLoginButtonText);
        Notifications.Instance.Unregister("IdentityCreated", UpdatePlayerInfoText);
    }

    private void OnEnable()
    {
        // Listeners are added on every enable and removed on every disable, so toggling the object
        // does not stack duplicate handlers.
        closeButton.onClick.AddListener(CloseClicked);
        pvButton.onClick.AddListener(LoginClicked);
        soundButton.onClick.AddListener(SoundClicked);
        musicButton.onClick.AddListener(MusicClicked);
        instructionButton.onClick.AddListener(InstructionClicked);
        supportButton.onClick.AddListener(SupportClicked);
        rulesButton.onClick.AddListener(RulesClicked);
        dataButton.onClick.AddListener(DataClicked);
        restoreButton.onClick.AddListener(RestoreClicked);
        creditsButton.onClick.AddListener(CreditsClicked);

        // This popup receives the toggle notifications only while it is enabled.
        Notifications.Instance.Register("ToggleSound", ToggleSound);
        Notifications.Instance.Register("ToggleMusic", ToggleMusic);
    }

    public override void Show(object viewObject)
    {
        base.Show(viewObject);
        
        Player player = BackendAdapter.Instance.GetPlayer();
        // Broadcasts the stored flags to other listeners, then applies them to this popup's
        // sprites and labels directly.
        Notifications.Instance.Dispatch("ToggleMusic", player.music);
        Notifications.Instance.Dispatch("ToggleSound", player.sound);
        ToggleMusic(player.music);
        ToggleSound(player.sound);

        SetLoginButtonText();
    }

    private void SetLoginButtonText(object payload = null)
    {
        if (IdentityBackend.Instance.HasPVUser)
        {
            // A logged-in user moves the button's container to the end of its sibling order, and a
            // logged-out one moves it to the start.
            pvButton.transform.parent.SetAsLastSibling();
            pvButtonText.text = "Log ud";
        }
        else
        {
            pvButton.transform.parent.SetAsFirstSibling();
            pvButtonText.text = "Log ind";
        }
    }

    private void OnDisable()
    {
        closeButton.onClick.RemoveListener(CloseClicked);
        pvButton.onClick.RemoveListener(LoginClicked); 
        soundButton.onClick.RemoveListener(SoundClicked);
        musicButton.onClick.RemoveListener(MusicClicked);
        instructionButton.onClick.RemoveListener(InstructionClicked);
        supportButton.onClick.RemoveListener(SupportClicked);
        rulesButton.onClick.RemoveListener(RulesClicked);
        dataButton.onClick.RemoveListener(DataClicked);
        restoreButton.onClick.RemoveListener(RestoreClicked);
        creditsButton.onClick.RemoveListener(CreditsClicked);

        Notifications.Instance.Unregister("ToggleSound", ToggleSound);
        Notifications.Instance.Unregister("ToggleMusic", ToggleMusic);
    }

    void Start()
    {
        UpdatePlayerInfoText();
    }

    void UpdatePlayerInfoText(object payload = null)
    {
        versionText.text = String.Format("Version: {0}", Application.version);
        // The version is always shown; the player ID is shown only when the identity token has an
        // ID, and the text is cleared otherwise.
        if(IdentityBackend.Instance.UserToken.Id != null)
            userIdText.text = String.Format("PlayerID: {0}", IdentityBackend.Instance.UserToken.Id);
        else userIdText.text = string.Empty;
    }

    private void CloseClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        OnCloseClick();
    }

    private void LoginClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        if (IdentityBackend.Instance.HasPVUser)
        {
            // The logout callback calls FBHelper.ClearData and announces a false login status; the
            // callback's string argument is ignored.
            BackendAdapter.Instance.LogOut(
                callBack: (s) =>
                {
                    FBHelper.ClearData();
                    Notifications.Instance.Dispatch("LoginStatusChanged", false);
                }
            );

        }
        else
        {
            Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "PreSignupPopup" });
        }
    }

    private void SoundClicked()
    {
        Player player = BackendAdapter.Instance.GetPlayer();
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        // Sends the opposite of the stored flag, so a stored true dispatches false and ToggleSound
        // shows the off sprite and label.
        Notifications.Instance.Dispatch("ToggleSound", !player.sound);
    }

    /// <summary>
    /// A payload that is not a bool leaves the sprite and label unchanged.
    /// </summary>
    private void ToggleSound(object payload)
    {
        if (payload is bool sound)
        {
            if (sound)
            {
                soundImage.sprite = soundOn;
                soundButtonText.text = "Lyd til";
            }
            else
            {
                soundImage.sprite = soundOff;
                soundButtonText.text = "Lyd fra";
            }
        }
    }

    private void MusicClicked()
    {
        Player player = BackendAdapter.Instance.GetPlayer();
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        // Works like SoundClicked: it dispatches the inverted stored music flag, and ToggleMusic
        // updates the display.
        Notifications.Instance.Dispatch("ToggleMusic", !player.music);
    }

    private void ToggleMusic(object payload)
    {
        if (payload is bool music)
        {
            if(music)
            {
                musicImage.sprite = musicOn;
                musicButtonText.text = "Musik til";
            }
            else 
            {
                musicImage.sprite = musicOff;
                musicButtonText.text = "Musik fra";
            }
        }
    }

    private void LanguageClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
    }

    private void InstructionClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "TutorialPopup" });
    }

    private void SupportClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        // The view object tells the support popup which ticket type to create.
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "ZendeskPopup", ViewObject = new ZenDeskVO { ticketType = typeof (SuppedasTicket) } });
    }

    private void RulesClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        // The plugin ID is appended as the last query value.
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "WebViewPopup", ViewObject = new WebViewPopupVO { Url = "https://www.voucher-portal.example/faq/?application_id=5&lang=da&plugin="+PVSettings.PluginID } });
    }

    private void DataClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "WebViewPopup", ViewObject = new WebViewPopupVO { Url = "https://www.voucher-portal.example/support-pv/?legal_package_id=13&section=privacy-policy&lang=da&plugin=" + PVSettings.PluginID } });
    }

    private void RestoreClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        // The button stays disabled until a "PurchasesRestored" notification calls
        // OnPurchasesRestored, which blocks overlapping restore requests.
        restoreButton.interactable = false;
        Notifications.Instance.Dispatch("RestorePurchases");
    }

    private void OnPurchasesRestored(object payload)
    {
        restoreButton.interactable = true;
    }

    private void CreditsClicked()
    {
        SoundManager.Instance.PlaySound(SoundNames.Sounds.ButtonClick);
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "CreditsPopup" });
    }
}
