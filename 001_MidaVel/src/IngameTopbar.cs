/*
 * The bar at the top of the game screen, with the coins (coin is where earned coins fly to), the
 * voucher points (voucherCoin is where earned points fly to) and the level progress. Instance is
 * the bar of the loaded game scene. Show and Hide slide the bar in and out with its animator's
 * "Show" and "Hide" triggers; SetVouchersVisible switches the voucher points on and off, and a
 * game's bar shows its own progress (WordGameIngameTopbar). While enabled the bar hears
 * "OpenPopup" and "ClosedPopup", so a game's bar can sort itself against the popups; its canvas is
 * the Canvas on the same object.
 */
using MidaVel.Plugin.Backend;
using UnityEngine;

public class IngameTopbar : MonoBehaviour
{
    public static IngameTopbar Instance { get; private set; }

    public Animator animator;
    public Transform coin;
    public Transform voucherCoin;

    [SerializeField]
    private GameObject vouchers;

    protected Canvas canvas;

    private void Awake()
    {
        Instance = this;
        canvas = GetComponent<Canvas>();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    protected virtual void OnEnable()
    {
        Notifications.Instance.Register("OpenPopup", OpenPopup);
        Notifications.Instance.Register("ClosedPopup", ClosedPopup);
    }

    protected virtual void OnDisable()
    {
        Notifications.Instance.Unregister("OpenPopup", OpenPopup);
        Notifications.Instance.Unregister("ClosedPopup", ClosedPopup);
    }

    public void Show()
    {
        animator.SetTrigger("Show");
    }

    public void Hide()
    {
        animator.SetTrigger("Hide");
    }

    public virtual void SetProgressVisible(bool visible)
    {
    }

    public void SetVouchersVisible(bool visible)
    {
        vouchers.SetActive(visible);
    }

    protected virtual void OpenPopup(object payload)
    {
    }

    protected virtual void ClosedPopup(object payload)
    {
    }
}
