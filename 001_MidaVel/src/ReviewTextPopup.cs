/*
 * Feedback form sent as a helpdesk ticket. The Send button is shown only while the email passes
 * the pattern and the name and message are non-empty, rechecked on every field edit. Submit builds
 * a ticket from the three fields, closes the review popup and sends it. The callback closes this
 * popup on success and logs the failure otherwise. The close button shuts both popups.
 */
using MidaVel.Plugin.Backend;
using MidaVel.Plugin.ZenDesk;
using MidaVel.PopupMediator;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReviewTextPopup : Popup
{
    private const string URL = "https://helpdesk.example/api/v2/requests.json";

    [SerializeField]
    private ZenDeskController zendesk;
    [SerializeField] protected PopupButton Send;
    [SerializeField] protected PopupButton Later;
    [SerializeField] protected PopupButton closeButton;
    [SerializeField] protected TextMeshProUGUI TitelRate;
    [SerializeField] private InputField emailField;
    [SerializeField] private InputField nameField;
    [SerializeField] private InputField MessageField; 

    public override void Awake()
    {
        base.Awake();
        zendesk.Init(URL);
        // Sets Send's visibility from the initial field contents before any edit.
        CheckButtonState();
    }

    private void OnEnable()
    {
        Send.onClick.AddListener(Submit);
        MessageField.onValueChanged.AddListener(OnFieldChanged);
        emailField.onValueChanged.AddListener(OnFieldChanged);
        nameField.onValueChanged.AddListener(OnFieldChanged);
        availableActions[closeButton.uiAction] = o => ShutdownPopups();
        
    }

    public void ShutdownPopups()
    {
        PopupUtility.ClosePopup("ReviewTextPopup");
        PopupUtility.ClosePopup("ReviewPopup");
    }

    private void OnDisable()
    {
        Send.onClick.RemoveListener(Submit);
        MessageField.onValueChanged.RemoveListener(OnFieldChanged);
        emailField.onValueChanged.RemoveListener(OnFieldChanged);
        nameField.onValueChanged.RemoveListener(OnFieldChanged);
    }

    private void OnFieldChanged(string value)
    {
        CheckButtonState();
    }

    private void Callback(bool success, long responseCode, string data)
    {
        if (success)
        {
            OnCloseClick();
        }
        else
        {
            // The form stays open with the message, so it can be sent again.
            Debug.LogError("Ticket not sent, HTTP " + responseCode + ": " + data);
        }
    }

    private void Submit()
    {
        // With no connection the submit does nothing and the form stays as typed.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        var ticket = zendesk.GetTicket(typeof(SuppedasTicket), nameField.text, emailField.text, MessageField.text);
        // Closed before sending, so the review popup goes away whatever the send result.
        PopupUtility.ClosePopup("ReviewPopup");
        zendesk.Send(ticket, Callback);
        Debug.Log("Sent!!!!");
        PopupUtility.ClosePopup("ReviewPopup");
    }

    private bool IsEmail(string email)
    {
        return Regex.IsMatch(email, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
               @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase);
    }

    private bool IsFormValid()
    {
        var emailIsValid = IsEmail(emailField.text);
        // A whitespace-only name or message counts as filled.
        var nameIsValid = nameField.text != string.Empty;
        var messageIsValid = MessageField.text != string.Empty;

        return emailIsValid && nameIsValid && messageIsValid;
    }

    private void CheckButtonState()
    {
        // Invalid forms hide the button rather than disabling it.
        Send.gameObject.SetActive(IsFormValid());
    }
}
