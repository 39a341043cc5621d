/*
 * Opens and closes popups by name and keeps the open ones on a stack, the last opened on top.
 * "OpenPopup" (OpenPopupParameters) finds the popup, puts it on top, activates it, sorts its canvas
 * above the popup below it, shows it with the view object and sends "Opening Popup".
 * "ClosePopup" closes the top popup (null) or the open popup of that name (a name, as a popup's
 * own close and its buttons' actions pass); it sends "Closing Popup", hides and deactivates it, takes it off the stack and sends "ClosedPopup"
 * (ClosePopupParameters). A popup is a GameObject of that name holding a Popup: one already loaded
 * (active or not), else an instance of the prefab Resources "Popups/<name>", made under a popup
 * canvas in the active scene and reused until that scene unloads.
 */
using System.Collections.Generic;
using MidaVel.Plugin.Backend;
using UnityEngine;

namespace MidaVel.PopupMediator
{
    public class PopupMediator
    {
        private const int BaseSortingOrder = 10;

        public static PopupMediator Instance { get; private set; }

        private readonly List<Popup> openPopups = new List<Popup>();
        private readonly Dictionary<string, Popup> knownPopups = new Dictionary<string, Popup>();
        private Canvas popupCanvas;

        public static void Initialize()
        {
            if (Instance != null) return;

            Instance = new PopupMediator();
        }

        private PopupMediator()
        {
            Notifications.Instance.Register("OpenPopup", OnOpenPopup);
            Notifications.Instance.Register("ClosePopup", OnClosePopup);
        }

        /// <summary>
        /// The popup on top of the stack, or null when none is open.
        /// </summary>
        public Popup Top
        {
            get
            {
                // Popups of an unloaded scene are gone.
                openPopups.RemoveAll(p => p == null);
                return openPopups.Count > 0 ? openPopups[openPopups.Count - 1] : null;
            }
        }

        private void OnOpenPopup(object payload)
        {
            OpenPopupParameters parameters = payload as OpenPopupParameters;
            if (parameters == null)
            {
                Debug.LogError("OpenPopup needs OpenPopupParameters, got " + payload);
                return;
            }

            Popup popup = FindPopup(parameters.PopupName);
            if (popup == null)
            {
                Debug.LogError("There is no popup named " + parameters.PopupName);
                return;
            }

            // A popup opened again while open moves to the top.
            openPopups.Remove(popup);
            Popup below = Top;
            openPopups.Add(popup);

            popup.gameObject.SetActive(true);

            Canvas canvas = popup.GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = popup.gameObject.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
            canvas.sortingOrder = (below != null ? below.GetComponent<Canvas>().sortingOrder : BaseSortingOrder) + 1;

            popup.Show(parameters.ViewObject);
            Notifications.Instance.Dispatch("Opening Popup", parameters);
            popup.ShowComplete();
        }

        private void OnClosePopup(object payload)
        {
            Popup popup = null;
            if (payload == null)
            {
                popup = Top;
            }
            else if (payload is string)
            {
                popup = openPopups.FindLast(p => p != null && p.gameObject.name == (string)payload);
            }

            if (popup == null)
            {
                Debug.Log("No open popup to close for " + (payload ?? "the top"));
                return;
            }

            ClosePopupParameters parameters = new ClosePopupParameters
            {
                PopupName = popup.gameObject.name,
                Popup = popup
            };

            Notifications.Instance.Dispatch("Closing Popup", parameters);
            popup.Hide();
            popup.gameObject.SetActive(false);
            openPopups.Remove(popup);
            Notifications.Instance.Dispatch("ClosedPopup", parameters);
        }

        private Popup FindPopup(string popupName)
        {
            Popup popup;
            if (knownPopups.TryGetValue(popupName, out popup) && popup != null)
            {
                return popup;
            }

            foreach (Popup loaded in Object.FindObjectsOfType<Popup>(true))
            {
                if (loaded.gameObject.name == popupName)
                {
                    knownPopups[popupName] = loaded;
                    return loaded;
                }
            }

            GameObject prefab = Resources.Load<GameObject>("Popups/" + popupName);
            if (prefab == null)
            {
                return null;
            }

            GameObject instance = Object.Instantiate(prefab, GetPopupCanvas().transform);
            instance.name = popupName;
            popup = instance.GetComponent<Popup>();
            knownPopups[popupName] = popup;
            return popup;
        }

        private Canvas GetPopupCanvas()
        {
            if (popupCanvas == null)
            {
                GameObject canvasObject = new GameObject("PopupCanvas");
                popupCanvas = canvasObject.AddComponent<Canvas>();
                popupCanvas.sortingOrder = BaseSortingOrder;
            }
            return popupCanvas;
        }
    }
}
