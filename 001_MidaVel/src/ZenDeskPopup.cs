/*
 * A support form popup. Show records the ticket type, and every field edit revalidates the form
 * and swaps the live submit button with its disabled placeholder. When the network is reachable,
 * Submit has ZenDeskController build a ticket of that type from the name, email and message fields
 * and send it. The callback closes the popup on success. Listeners are attached in OnEnable and
 * removed in OnDisable.
 */
using UnityEngine;
using MidaVel.Plugin.ZenDesk;
using MidaVel.PopupMediator;
using System;
using UnityEngine.UI;
using System.Text.RegularExpressions;
/// <summary>
/// Summary of controller use:
/// 1. Generate ticket
/// 2. Populate ticket
/// 3. Send ticket
/// </summary>
public class ZendeskPopup : Popup<ZenDeskVO>
{
    const string URL = "https://helpdesk.example/api/v2/requests.json";

    [SerializeField] private ZenDeskController zendesk;

    [SerializeField] private Button SubmitButton = null;
    [SerializeField] private GameObject SubmitButtonDisabled = null;
    [SerializeField] private Button CloseButton = null;

    [SerializeField] private InputField emailField = null;
    [SerializeField] private InputField nameField = null;
    [SerializeField] private InputField messageField = null;

    /// <summary>
    /// Must be a strict subclass of ZenDeskTicket and is set by Show before any Submit.
    /// </summary>
    protected Type ticketType;

    public override void Awake()
    {
        base.Awake();
        zendesk.Init(URL);
        // Empty fields fail validation, so the form opens with the disabled placeholder showing.
        CheckButtonState();
    }

    public override void Show(ZenDeskVO viewObject)
    {
        // Only the type is stored; the field contents are left as they were.
        ticketType = viewObject.ticketType;
    }

    void OnEnable()
    {
        CloseButton.onClick.AddListener(OnCloseClick);
        SubmitButton.onClick.AddListener(Submit);
        emailField.onValueChanged.AddListener(OnFieldChanged);
        nameField.onValueChanged.AddListener(OnFieldChanged);
        messageField.onValueChanged.AddListener(OnFieldChanged);
    }
    void OnDisable()
    {
        CloseButton.onClick.RemoveListener(OnCloseClick);
        SubmitButton.onClick.RemoveListener(Submit);
        emailField.onValueChanged.RemoveListener(OnFieldChanged);
        nameField.onValueChanged.RemoveListener(OnFieldChanged);
        messageField.onValueChanged.RemoveListener(OnFieldChanged);
    }

    void OnFieldChanged(string value)
    {
        CheckButtonState();
    }

    void Submit()
    {
        // With no network, Submit silently does nothing.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // IsSubclassOf is false for ZenDeskTicket itself, so the base type alone is rejected
            // with an exception.
            if (ticketType.IsSubclassOf(typeof(ZenDeskTicket)))
            {
                ZenDeskTicket ticket = zendesk.GetTicket(
                                          ticketType,
                                          nameField.text,
                                          emailField.text,
                                          messageField.text);
                zendesk.Send(ticket, Callback);
            }
            else
            {
                throw new InvalidCastException("Please supply a proper ticket type");
            }
        }
    }

    void Callback(bool success, long responseCode, string data)
    {
        if(success)
        {
            OnCloseClick();
        }
        else
        {
            // The form stays open with the message, so it can be sent again.
            Debug.LogError("Ticket not sent, HTTP " + responseCode + ": " + data);
        }
    }

    bool IsEmail(string email)
    {
        // The pattern is anchored at both ends and matched ignoring case, so the whole text must
        // match; an empty field fails.
        const string regex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
        return Regex.IsMatch(email, regex, RegexOptions.IgnoreCase);
    }

    bool IsFormValid()
    {
        bool isEmailValid = IsEmail(emailField.text);
        // Only empty text is rejected, so a name or message made of spaces counts as valid.
        bool isNameValid = nameField.text != string.Empty;
        bool isMessageValid = messageField.text != string.Empty;
        return isEmailValid && isNameValid && isMessageValid;
    }

    void CheckButtonState()
    {
        bool isValid = IsFormValid();
        SubmitButton.gameObject.SetActive(isValid);
        SubmitButtonDisabled.SetActive(!isValid);
    }
}
