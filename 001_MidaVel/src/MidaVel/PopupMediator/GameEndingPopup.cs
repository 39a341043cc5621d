/*
 * End-of-game popup. Show picks the logged-in or logged-out UI, counts up the vouchers earned with
 * a bounce at the end, and spawns a top bar canvas that Hide destroys. Awake maps UI action names
 * in availableActions to handlers: voucher ad clicks, close and next (which both just close), the
 * voucher shop web view, and register. Register dispatches OpenPopup for PreSignupPopup and
 * listens once for LoginStatusChanged.
 */
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.PopupMediator
{
  public class GameEndingPopup : Popup<GameEndingPopupVO>
  {

    [SerializeField]
    private PopupButton vouchersButton;
    [SerializeField]
    private PopupButton closeButton;
    [SerializeField]
    private PopupButton nextButton;
    [SerializeField]
    private PopupButton registerButton;
    [SerializeField]
    public VoucherAdUI voucherAdUI;

    [SerializeField]
    private VoucherAdUI voucherAd;
    [SerializeField]
    private TextMeshProUGUI voucherPoints;
    [SerializeField] private TextAnimation vouchersTextAnim;
    [SerializeField] private TextMeshProUGUI vouchersEarned;
    [SerializeField] private GameObject LoggedInUI;
    [SerializeField] private GameObject NotLoggedInUI;
    [SerializeField] private GameObject topbarPrefab;

    private GameEndingPopupVO vo;
    private Animator textBounceAnim;
    private GameObject topbarInstance;

    public override void Show(object viewObject)
    {
      base.Show(viewObject);

      // vo is kept for DoubleVouchers, which reads vouchersEarned, so Show must run before
      // DoubleVouchers is called.
      vo = (GameEndingPopupVO)viewObject;

      if (vo.isLoggedIn) {
        LoggedInUI.gameObject.SetActive(true);
        NotLoggedInUI.gameObject.SetActive(false);
      } else {
        NotLoggedInUI.gameObject.SetActive(true);
        LoggedInUI.gameObject.SetActive(false);
      }

      // The animator is looked up on the TextAnimation's GameObject and may be null. The first
      // completion callback checks for this.
      textBounceAnim = vouchersTextAnim.GetComponent<Animator>();
      // display number of vouchers earned
      vouchersTextAnim.PlayAnimation(vouchersEarned, (int)vo.vouchersEarned, 0, "CoinPling", 100, 0.001f, () => {
        if (textBounceAnim != null) {
          textBounceAnim.SetTrigger("Bounce");
        } else {
          Debug.LogWarning("Bounce animator for the popup " + gameObject.name + " doesn't exist!");
        }
      }, true);

      // Each Show creates a new top bar, and Hide destroys the one stored here, so Show and Hide
      // are expected to come in pairs.
      topbarInstance = Instantiate(topbarPrefab);
      // Sorting order 2 draws the top bar above canvases with a lower order.
      topbarInstance.GetComponent<Canvas>().sortingOrder = 2;
    }

    public override void Hide()
    {
      base.Hide();
      Destroy(topbarInstance);
    }

    public override void Awake()
    {
      base.Awake();

      // Both action names route to the same handler, so either button variant opens the voucher
      // ad.
      availableActions["goToUrl"] = OnVoucherAdClick;
      availableActions["arrow-goToUrl"] = OnVoucherAdClick;
      availableActions[closeButton.uiAction] = (o) => {
        OnCloseClick();
        Debug.Log("Close");
      };
      availableActions[nextButton.uiAction] = (o) => {
        OnCloseClick();
        Debug.Log("Close");
      };
      availableActions[vouchersButton.uiAction] = (o) => {
        PopupUtility.OpenPopup("WebViewPopup", new WebViewPopupVO { Url = WebViewPopupVO.VoucherShopUrl() });
        Debug.Log("Voucher shop");
      };
      availableActions[registerButton.uiAction] = (o) => {
        //OpenPopup
        Notifications.Instance.Dispatch(
          "OpenPopup",
          new OpenPopupParameters() {
            PopupName = "PreSignupPopup"
          }
        );
        // Registered on each register click. The payload is cast to bool, matching SignupPopup's
        // "LoginStatusChanged" dispatches of true or false, and a non-bool payload would throw.
        Notifications.RegisterOneShot("LoginStatusChanged", (loggedIn) => {
          if ((bool)loggedIn) {
            PVLog.Log("Player logged in!", Color.magenta);
          }
        });
      };
    }

    public void DoubleVouchers() 
    {
      // For example, with vouchersEarned 15 the text becomes 30 and then animates from 15 up to
      // 30.
      var totalVouchers = vo.vouchersEarned * 2;
      //trigger new count animation from old count to double
      //animate playerpoints textmeshpro to new amount
      voucherPoints.text = totalVouchers.ToString();
      vouchersTextAnim.PlayAnimation(voucherPoints, (int)totalVouchers, (int)vo.vouchersEarned, "CoinPling", 100, 0.001f, () => {
        // bounce animation after count animation has completed!
        textBounceAnim.SetTrigger("Bounce");
      }, true);
    }

    public void OnVoucherAdClick(object o)
    {
      Debug.Log(IdentityBackend.Instance.HasPVUser);
      //Is player logged in?
      if (IdentityBackend.Instance.HasPVUser && Application.internetReachability != NetworkReachability.NotReachable) {
        //Is internet connection on?
        voucherAdUI.OnVoucherClicked();
      } else {
        Notifications.Instance.Dispatch(
          "OpenPopup",
          new OpenPopupParameters() {
            PopupName = "PreSignupPopup"
          }
        );
      }
    }
  }
}
