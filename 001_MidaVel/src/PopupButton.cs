/*
 * A button of a popup that names a UI action. A click sends "Execute UI Action" (UIAction with the
 * action's name and the popup's name as payload) and runs the action of that name in the
 * availableActions of the popup holding the button (or the top popup), passing the popup's name.
 * Without a uiAction the button only calls its own onClick listeners.
 */
using System;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using MidaVel.UIActions;
using UnityEngine;
using UnityEngine.UI;

public class PopupButton : Button
{
    public string uiAction;

    void Awake()
    {
        onClick.AddListener(OnClicked);
    }

    void OnClicked()
    {
        if (string.IsNullOrEmpty(uiAction)) return;

        Popup popup = GetComponentInParent<Popup>();
        if (popup == null && MidaVel.PopupMediator.PopupMediator.Instance != null)
        {
            popup = MidaVel.PopupMediator.PopupMediator.Instance.Top;
        }
        string popupName = popup != null ? popup.gameObject.name : null;

        Notifications.Instance.Dispatch("Execute UI Action", new UIAction { name = uiAction, payload = popupName });

        Action<object> action;
        if (popup != null && popup.availableActions.TryGetValue(uiAction, out action))
        {
            action(popupName);
        }
        else
        {
            Debug.LogWarning("No UI action " + uiAction + " in " + (popupName ?? "any open popup"));
        }
    }
}
