/*
 * Base of every popup. The PopupMediator activates a popup, calls Show with the view object of the
 * "OpenPopup" request and then OnShowComplete; on close it calls Hide and deactivates it. Buttons
 * of a popup (PopupButton) run the entry of availableActions named by their uiAction; the entry
 * "close" closes the popup unless a subclass replaces it. OnCloseClick asks the mediator to close
 * this popup by its name, which is the name of its GameObject.
 */
using System;
using System.Collections.Generic;
using MidaVel.Plugin.Backend;
using UnityEngine;

namespace MidaVel.PopupMediator
{
    public class Popup : MonoBehaviour
    {
        // A property, not a field, so that it is never serialized or copied by Instantiate; it
        // exists before any Awake runs.
        public Dictionary<string, Action<object>> availableActions { get; } = new Dictionary<string, Action<object>>();

        public virtual void Awake()
        {
            availableActions["close"] = o => OnCloseClick();
        }

        public virtual void Show(object viewObject)
        {
        }

        public virtual void Hide()
        {
        }

        protected virtual void OnShowComplete()
        {
        }

        internal void ShowComplete()
        {
            OnShowComplete();
        }

        public void OnCloseClick()
        {
            Notifications.Instance.Dispatch("ClosePopup", gameObject.name);
        }
    }

    public class Popup<T> : Popup
    {
        public T ViewObject { get; set; }

        // A view object of another type (or none) gives default(T).
        public override void Show(object viewObject)
        {
            Show(viewObject is T ? (T)viewObject : default(T));
        }

        public virtual void Show(T viewObject)
        {
            ViewObject = viewObject;
        }
    }
}
