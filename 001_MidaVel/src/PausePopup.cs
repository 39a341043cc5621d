/*
 * Pause menu with close, continue, quit, sound and music buttons. The sound and music icons are
 * set only from the "ToggleSound" and "ToggleMusic" notifications. Show dispatches the player's
 * stored settings, and each toggle click dispatches the inverse of the stored flag. This popup
 * listens to both notifications, so toggles raised elsewhere also update it while it is enabled.
 * Listeners are added in OnEnable and removed in OnDisable.
 */
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using UnityEngine;
using UnityEngine.UI;

public class PausePopup : Popup
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button soundButton;
    [SerializeField] private Button musicButton;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button quitButton;
    [SerializeField] private Image soundImage;
    [SerializeField] private Image musicImage;
    [SerializeField] private Sprite musicOn;
    [SerializeField] private Sprite musicOff;
    [SerializeField] private Sprite soundOn;
    [SerializeField] private Sprite soundOff;

    public override void Awake()
    {
        base.Awake();

    }

    private void OnEnable()
    {
        closeButton.onClick.AddListener(CloseClicked);
        continueButton.onClick.AddListener(CloseClicked);
        quitButton.onClick.AddListener(QuitGame);
        soundButton.onClick.AddListener(SoundClicked);
        musicButton.onClick.AddListener(MusicClicked);
        Notifications.Instance.Register("ToggleSound", ToggleSound);
        Notifications.Instance.Register("ToggleMusic", ToggleMusic);
    }

    private void OnDisable()
    {
        closeButton.onClick.RemoveListener(CloseClicked);
        continueButton.onClick.RemoveListener(CloseClicked);
        quitButton.onClick.RemoveListener(QuitGame);
        soundButton.onClick.RemoveListener(SoundClicked);
        musicButton.onClick.RemoveListener(MusicClicked);
        Notifications.Instance.Unregister("ToggleSound", ToggleSound);
        Notifications.Instance.Unregister("ToggleMusic", ToggleMusic);
    }
    public override void Show(object viewObject)
    {
        // The dispatches below reach this popup's icons only if OnEnable has already registered
        // the handlers.
        base.Show(viewObject);
        Player player = BackendAdapter.Instance.GetPlayer();
        Notifications.Instance.Dispatch("ToggleMusic", player.music);
        Notifications.Instance.Dispatch("ToggleSound", player.sound);
    }

    /// <summary>
    /// Close and continue share this handler.
    /// </summary>
    private void CloseClicked()
    {
        SoundManager.Instance.PlaySound("ButtonClick");
        OnCloseClick();
    }
    private void SoundClicked()
    {
        // The player is re-read on every click. This method never writes player.sound, so two
        // clicks send the same value unless the stored flag changes in between.
        Player player = BackendAdapter.Instance.GetPlayer();
        SoundManager.Instance.PlaySound("ButtonClick");
        Notifications.Instance.Dispatch("ToggleSound", !player.sound);
    }
    /// <summary>
    /// Mirrors SoundClicked for the music flag.
    /// </summary>
    private void MusicClicked()
    {
        Player player = BackendAdapter.Instance.GetPlayer();
        SoundManager.Instance.PlaySound("ButtonClick");
        Notifications.Instance.Dispatch("ToggleMusic", !player.music);
    }
    private void ToggleSound(object payload)
    {
        // Non-bool payloads leave the icon unchanged.
        if (payload is bool play)
        {
            if (play)
            {
                soundImage.sprite = soundOn;
            }
            else
            {
                soundImage.sprite = soundOff;
            }
        }
    }
    private void ToggleMusic(object payload)
    {
        if (payload is bool play)
        {
            if (play)
            {
                musicImage.sprite = musicOn;
            }
            else
            {
                musicImage.sprite = musicOff;
            }
        }
    }

    /// <summary>
    /// Stops the in-game loop and loads Splash with an empty callback; the popup is not closed
    /// here.
    /// </summary>
    private void QuitGame()
    {
        SoundManager.Instance.StopMusic("IngameLoop", 0.5f);
        LoadManager.Instance.GetScene("Splash", () => { });
    }
}
