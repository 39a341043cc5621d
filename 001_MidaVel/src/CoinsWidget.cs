/*
 * Shows the player's coin balance in a label and animates increases. On enable it subscribes to
 * the "Lock Coin Count" and "PlayerDataUpdated" notifications and at once shows the current
 * player; on disable it unsubscribes. While a lock is active, updates are held back and only the
 * latest player is replayed on unlock. An update writes the value directly when the label reads
 * "0", otherwise it counts up from the number parsed back out of the label. Tapping the button
 * dispatches the sound and shop notifications.
 */
using System;
using MidaVel.Plugin.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoinsWidget : MonoBehaviour
{
    private bool lockCounting;
    private Player queuedPlayer;

    [SerializeField]
    private TextMeshProUGUI coinsLabel;
    [SerializeField]
    private Button button;
    [SerializeField]
    private TextAnimation textAnimation;
    [SerializeField]
    private Animator animator;

    private void OnEnable()
    {
        Notifications.Instance.Register("Lock Coin Count", LockCounting);
        Notifications.Instance.Register("PlayerDataUpdated", OnPlayerUpdated);

        // On a later re-enable the label already holds a number, so this counts up from it rather
        // than jumping.
        OnPlayerUpdated(PlayerProxy.Instance.GetPlayer<PVBackendLogic.CommonPlayer>());

        button.onClick.AddListener(OnButtonClicked);
    }

    private void OnDisable()
    {
        Notifications.Instance.Unregister("Lock Coin Count", LockCounting);
        Notifications.Instance.Unregister("PlayerDataUpdated", OnPlayerUpdated);

        button.onClick.RemoveListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        Notifications.Instance.Dispatch("Play Button Sound");
        Notifications.Instance.Dispatch("IAPShopClicked");
    }

    /// <summary>
    /// Only a bool payload has any effect; unlocking replays the held player once and then clears
    /// it.
    /// </summary>
    private void LockCounting(object payload)
    {
        if (payload is bool)
        {
            lockCounting = (bool)payload;

            if (!lockCounting && queuedPlayer != null)
            {
                OnPlayerUpdated(queuedPlayer);
                queuedPlayer = null;
            }
        }
    }

    private void OnPlayerUpdated(object payload)
    {
        if (payload != null)
        {
            if (lockCounting)
            {
                // Overwrites any earlier held player, so only the most recent update survives the
                // lock.
                queuedPlayer = payload as Player;
                return;
            }

            var player = payload as Player;
            var coins = player.inventory["coins"];
            var culture = new System.Globalization.CultureInfo("da-DK");

            // A label of "0" (initial or after a null player) means no animation, just the
            // formatted value.
            if (coinsLabel.text == "0")
            {
                coinsLabel.text = coins.ToString("N0", culture);
            }
            else
            {
                CountUpDelayed(coins);
            }
        }
        else
        {
            // Resetting to "0" makes the next update jump straight to the value instead of
            // counting.
            coinsLabel.text = "0";
        }
    }

    private void CountUpDelayed(int coins)
    {
        var culture = new System.Globalization.CultureInfo("da-DK");
        // Strips the da-DK group separator that "N0" wrote, so "1.250" parses back to 1250.
        var oldCoins = int.Parse(coinsLabel.text.Replace(culture.NumberFormat.NumberGroupSeparator, string.Empty));
        if (oldCoins == coins) { return; }

        float startSpeed = textAnimation.speed;
        float startAccel = textAnimation.accel;

        int coinsDiff = coins - oldCoins;
        // Worked example: old 1000, new 1400 gives diff 400, accel 400/100 = 4 (integer division),
        // speed -(8 - (1400 - 250)) = 1142.
        if (coinsDiff > 50)
        {
            textAnimation.accel = (coins - oldCoins) / 100;
            var speedWithAccel = textAnimation.accel * 2;
            textAnimation.speed = -(speedWithAccel - (coins - (oldCoins / 4f)));
        }

        animator.SetBool("Counting", true);

        if (IngameTopbar.Instance != null)
        {
            // Pauses the top bar animator while counting; the completion callback turns it back
            // on.
            IngameTopbar.Instance.animator.enabled = false;
        }

        textAnimation.PlayAnimation(coinsLabel, coins, oldCoins, "CoinPling", 10, 0.001f, () =>
        {
            animator.SetBool("Counting", false);

            if (IngameTopbar.Instance != null)
            {
                IngameTopbar.Instance.animator.enabled = true;
            }

            // Restores the values saved before the tweak so the next count starts from the
            // original settings.
            textAnimation.speed = startSpeed;
            textAnimation.accel = startAccel;
        }, true);
    }
}
