/*
 * Runs the daily spin popup. A click on the spin button is accepted only once the spin wait has
 * passed since the player's last spin. It then starts the spin animation, schedules a push
 * notification, announces the click, and hides the button. The reward side begins when a "Daily
 * Spin Reward" notification arrives, which is only heard while the popup is enabled. It shows coin
 * particles and the reward animation, then closes the popup 1.5 seconds later.
 */
using MidaVel.Plugin.Backend;
using PVBackendLogic.Events;
using MidaVel.PopupMediator;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ShareHelper))]
public class DailySpinPopup: Popup
{
    private const int SPIN_COOLDOWN = 22 * 3600;

    [SerializeField]
    private PopupButton closeButton;
    [SerializeField]
    private PopupButton spinButton;
    [SerializeField]
    private ParticleSystem coinParticles;
    [SerializeField]
    private Animator perAnimator;

    public override void Awake()
    {
        base.Awake();

        // Each button's uiAction key is bound to a handler in availableActions, and the handlers
        // ignore their argument.
        availableActions[closeButton.uiAction] = (o) =>
        {
            OnCloseClick();
        };

        availableActions[spinButton.uiAction] = (o) =>
        {
            SpinClicked();
        };
    }

    private void OnEnable()
    {
        // OnDisable must pass the same method to Unregister, or the reward handler would keep
        // firing on a hidden popup.
        Notifications.Instance.Register("Daily Spin Reward", SpinReward);
    }

    private void OnDisable()
    {
        Notifications.Instance.Unregister("Daily Spin Reward", SpinReward);
    }

    public override void Show(object viewObject)
    {
        base.Show(viewObject);

        // Undoes what the previous spin left behind: a hidden button, playing particles and a
        // non-idle animator.
        spinButton.gameObject.SetActive(true);
        coinParticles.gameObject.SetActive(false);
        perAnimator.SetTrigger("SpinIdle");
    }

    private void SpinClicked()
    {
        // Rejects the click while the current time is before the last spin plus timeBetweenSpins.
        // For example, with a timestamp of 1000 and timeBetweenSpins of 79200, any click before
        // 80200 returns here.
        if (BaseEvent.GetTime < BackendAdapter.Instance.GetPlayer().dailySpinTimestamp + BackendAdapter.Instance.GetGameSettings().timeBetweenSpins)
        {
            Debug.LogError("This popup shouldn't even be active at this point. Cancelling the player click.");
            return;
        }

        perAnimator.SetTrigger("StartSpin");

        // timeBetweenSpins is cast to int before it is passed as the notification's second
        // argument.
        Singleton<OneSignalController>.Instance.PostNotification(new OneSignalController.PushNotification("ONESIGNAL_TEMPLATE_ID"), (int)BackendAdapter.Instance.GetGameSettings().timeBetweenSpins);

        // No reward is granted here; the reward path starts only when SpinReward is notified.
        Notifications.Instance.Dispatch("Daily Spin Button Clicked", null);

        // Hiding the button blocks a second click while the spin plays.
        spinButton.gameObject.SetActive(false);
    }

    public void SpinReward(object payload)
    {
        coinParticles.gameObject.SetActive(true);
        perAnimator.SetTrigger("SpinReward");

        // Unity stops this coroutine if the popup's GameObject is deactivated before the 1.5
        // seconds pass, so the close would then not run.
        StartCoroutine(CloseDelayed());
    }

    private IEnumerator CloseDelayed()
    {
        yield return new WaitForSeconds(1.5f);

        OnCloseClick();
    }
}
