/*
 * Shows a URL in an embedded UniWebView sized to a RectTransform, with a coin label and a logo
 * layout that depend on whether the identity backend has a PV user. Show creates a fresh web view
 * component, hooks its events, loads the page and subscribes to PlayerDataUpdated; Hide and
 * OnDestroy unsubscribe and destroy that component. The close button, the back button with no
 * history left, the web view's own close request and a "close" page message all end in
 * OnCloseClick. Hiding, or a "vouchers-updated" message, schedules a ForceSync notification four
 * seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;

namespace MidaVel.PopupMediator
{
    /// <summary>
    /// The required Canvas guarantees that GetComponent&lt;Canvas&gt;() in Show finds one whose
    /// sorting order can be raised.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class WebViewPopup : Popup<WebViewPopupVO>
    {
        [Header("Buttons")]
        [SerializeField] private Button CloseBtn = null;
        [SerializeField] private Button BackBtn = null;

        [Header("Icons")]
        [SerializeField] private GameObject LogoCenter = null;
        [SerializeField] private GameObject LogoLeft = null;

        [Header("Coins")]
        [SerializeField] private GameObject VPDisplay = null;
        [SerializeField] private TMPro.TextMeshProUGUI VPLabel = null;

        [Header("Web view")]
        [SerializeField] private RectTransform webTransform = null;
        /// <summary>
        /// Null until the first Show, then recreated on every Show and destroyed on Hide or
        /// OnDestroy, which is why callers test it before use.
        /// </summary>
        private UniWebView uniWebView;

        private Canvas canvas;
        private ScreenOrientation returningScreenOrientation;

        [Header("Editor control")]
        private bool ShowWebPageInEditor = true;

        /// <summary>
        /// Listeners are added once per instance; each button is optional and skipped when not
        /// assigned.
        /// </summary>
        public override void Awake()
        {
            if (CloseBtn)
                CloseBtn.onClick.AddListener(OnCloseClick);
            if (BackBtn)
                BackBtn.onClick.AddListener(OnBackClicked);
        }

        void OnDestroy()
        {
            // Unregistering here as well as in Hide covers a popup destroyed while still shown.
            Notifications.Instance.Unregister("PlayerDataUpdated", OnPlayerUpdated);
            if (uniWebView)
                Destroy(uniWebView);
        }

        /* NAV */
        private void OnBackClicked()
        {
            // Back steps through the page history first and closes the popup only when there is no
            // earlier page.
            if (uniWebView && uniWebView.CanGoBack)
            {
                uniWebView.GoBack();
            }
            else
            {
                OnCloseClick();
            }
        }

        /* API */
        public override void Show(WebViewPopupVO viewObject)
        {
            base.Show(viewObject);

            Debug.Log("Opening webview with url: " + viewObject.Url);

            // Forces portrait and then re-enables auto-rotation limited to portrait.
            SetScreenRotation(false);

            // ReferenceRectTransform plus UpdateFrame make the native view cover webTransform's
            // on-screen rect; the same pair is repeated after page loads and orientation changes.
            uniWebView = webTransform.gameObject.AddComponent<UniWebView>();
            uniWebView.ReferenceRectTransform = webTransform;
            uniWebView.UpdateFrame();

            // Seeds the coin label from the current player; OnPlayerUpdated keeps it current while
            // shown.
            VPLabel.text = BackendAdapter.Instance.GetPlayer().vp.ToString();

            uniWebView.OnMessageReceived += OnReceivedMessage;
            uniWebView.OnPageFinished += OnLoadComplete;
            uniWebView.OnShouldClose += OnWebViewShouldClose;
            uniWebView.OnOrientationChanged += OnOrientationChanged;

            uniWebView.Load(viewObject.Url);
            uniWebView.Show();

            if (ShowWebPageInEditor && Application.isEditor)
                Application.OpenURL(viewObject.Url);

            // With a PV user the coin display and left logo show; without one only the centred
            // logo shows.
            VPDisplay.gameObject.SetActive(IdentityBackend.Instance.HasPVUser);
            LogoLeft.gameObject.SetActive(IdentityBackend.Instance.HasPVUser);
            LogoCenter.gameObject.SetActive(!IdentityBackend.Instance.HasPVUser);

            Notifications.Instance.Register("PlayerDataUpdated", OnPlayerUpdated);

            canvas = this.GetComponent<Canvas>();
            // Lifts the canvas to sorting order 3 at least, without lowering a higher value: 1
            // becomes 3, while 5 stays 5.
            if ( canvas.sortingOrder < 3 )
                canvas.sortingOrder = 3;
        }

        private void OnOrientationChanged(UniWebView webView, ScreenOrientation orientation)
        {
            uniWebView.ReferenceRectTransform = webTransform;
            uniWebView.UpdateFrame();
        }

        public override void Hide()
        {
            base.Hide();
            SetScreenRotation(false);
            Notifications.Instance.Unregister("PlayerDataUpdated", OnPlayerUpdated);

            // StopAllCoroutines cancels any WaitToSync started here by a "vouchers-updated"
            // message; the single new one runs on BackendAdapter, so stopping or destroying this
            // popup does not cancel it.
            StopAllCoroutines();
            BackendAdapter.Instance.StartCoroutine(WaitToSync(4));

            if (uniWebView) GameObject.Destroy(uniWebView);
        }

        System.Collections.IEnumerator WaitToSync(int delay)
        {
            yield return new WaitForSeconds(delay);
            Notifications.Instance.Dispatch("ForceSync", true);
        }

        /* Helpers */
        void OnPlayerUpdated(object payload)
        {
            // Expects the PlayerDataUpdated payload to be a Player.
            Player player = payload as Player;
            VPLabel.text = player.vp.ToString();
        }

        /// <summary>
        /// Closes the popup itself and returns true so the web view is allowed to close.
        /// </summary>
        bool OnWebViewShouldClose(UniWebView webView)
        {
            OnCloseClick();
            return true;
        }

        void OnLoadComplete(UniWebView webView, int statusCode, string url)
        {
            uniWebView.ReferenceRectTransform = webTransform;
            uniWebView.UpdateFrame();
        }

        /* WebView Messaging */
        void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
        {
            Debug.Log(message.RawMessage + "     " + message.Path);
            if (message.Path.Equals("close"))
            {
                OnCloseClick();
            }
            else if (message.Path.Equals("vouchers-updated"))
            {
                StartCoroutine(WaitToSync(4));
            }
            else
            {
                Debug.LogError("WebView UNKNOWN message: " + message.RawMessage);
            }
        }

        // Orientation HACK
        public void SetScreenRotation(bool isLandscape)
        {
            // Each branch first sets a fixed orientation, then the allowed auto-rotation flags,
            // then AutoRotation, so the device rotates only within the allowed set; false keeps
            // the screen in portrait.
            if (isLandscape)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToPortrait = false;
                Screen.orientation = ScreenOrientation.AutoRotation;
            }
            else
            {
                Screen.orientation = ScreenOrientation.Portrait;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToLandscapeRight = false;
                Screen.autorotateToPortrait = true;
                Screen.orientation = ScreenOrientation.AutoRotation;
            }
            
        }
    }
}
