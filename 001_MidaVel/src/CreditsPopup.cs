/// <summary>
/// Popup whose close button plays the click sound and then closes it, with the listener attached
/// only while the component is enabled.
/// </summary>
public class CreditsPopup : MidaVel.PopupMediator.Popup
{
    [UnityEngine.SerializeField]
    UnityEngine.UI.Button closeButton;

    void OnEnable()
    {
        closeButton.onClick.AddListener(CloseClicked);
    }
    void OnDisable()
    {
        closeButton.onClick.RemoveListener(CloseClicked);
    }

    void CloseClicked()
    {
        SoundManager.Instance.PlaySound("ButtonClick");
        OnCloseClick();
    }
}
