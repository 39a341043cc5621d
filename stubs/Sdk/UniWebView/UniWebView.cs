// Stand-in for the UniWebView plug-in (UniWebView): a web view that keeps its pages' history and raises the plug-in's events; hosts and tests send page messages.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);
    public delegate void OrientationChangedDelegate(UniWebView webView, ScreenOrientation orientation);

    public event PageFinishedDelegate OnPageFinished;
    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;
    public event OrientationChangedDelegate OnOrientationChanged;

    private readonly List<string> history = new List<string>();
    private string loadingUrl;
    private ScreenOrientation orientation;

    public RectTransform ReferenceRectTransform { get; set; }
    public Rect Frame { get; private set; }
    public bool IsShowing { get; private set; }

    // The page shown now, null before the first Load.
    public string Url => history.Count > 0 ? history[history.Count - 1] : null;
    public bool CanGoBack => history.Count > 1;

    void Awake()
    {
        orientation = Screen.orientation;
    }

    public void Load(string url)
    {
        history.Add(url);
        loadingUrl = url;
    }

    public void GoBack()
    {
        if (!CanGoBack) return;
        history.RemoveAt(history.Count - 1);
        loadingUrl = Url;
    }

    public void Show()
    {
        IsShowing = true;
    }

    public void Hide()
    {
        IsShowing = false;
    }

    public void UpdateFrame()
    {
        if (ReferenceRectTransform != null) Frame = ReferenceRectTransform.rect;
    }

    // What a page does with a "uniwebview://path?args" link, e.g. "uniwebview://close".
    public void SendPageMessage(string rawMessage)
    {
        if (OnMessageReceived != null) OnMessageReceived(this, new UniWebViewMessage(rawMessage));
    }

    // The device's back button: back in the history, else ask whether to close.
    public void PressBack()
    {
        if (CanGoBack)
        {
            GoBack();
        }
        else if (OnShouldClose == null || OnShouldClose(this))
        {
            Destroy(this);
        }
    }

    void Update()
    {
        // A page finishes loading on the frame after it was asked for.
        if (loadingUrl != null)
        {
            string url = loadingUrl;
            loadingUrl = null;
            Debug.Log("UniWebView shows " + url);
            if (OnPageFinished != null) OnPageFinished(this, 200, url);
        }

        if (Screen.orientation != orientation)
        {
            orientation = Screen.orientation;
            if (OnOrientationChanged != null) OnOrientationChanged(this, orientation);
        }

        if (IsShowing && Input.GetKeyDown(KeyCode.Escape))
        {
            PressBack();
        }
    }
}
