/*
 * Shows whether the daily spin is available. On enable it caches the player, the game settings,
 * the spin interval and the current time, then renders once. Each "TimerTick" carrying a long
 * timestamp enables the button once the interval since the player's last spin has passed;
 * otherwise it disables the button and shows the remaining time. Players below the required
 * progress get a disabled button and a fixed message. "PlayerDataUpdated" replaces the cached
 * player, and a click asks for the spin popup.
 */
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using PVBackendLogic.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailySpinButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI countdownText;
    [SerializeField] private GameObject[] activeObjects;
    [SerializeField] private GameObject[] inactiveObjects;

    private long timeBetweenSpins;
    private long currentTimestamp;
    private Player player;
    private GameSettings gameSettings;

    private void OnEnable()
    {
        button.onClick.AddListener(ButtonClicked);
        Notifications.Instance.Register("TimerTick", TimerTick);
        Notifications.Instance.Register("PlayerDataUpdated", OnPlayerUpdated);
        currentTimestamp = BaseEvent.GetTime;
        player = BackendAdapter.Instance.GetPlayer();
        gameSettings = BackendAdapter.Instance.GetGameSettings();
        timeBetweenSpins = BackendAdapter.Instance.GetGameSettings().timeBetweenSpins;
        // Rendering immediately avoids showing a stale state until the first timer tick.
        TimerTick(currentTimestamp);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(ButtonClicked);
        Notifications.Instance.Unregister("TimerTick", TimerTick);
        Notifications.Instance.Unregister("PlayerDataUpdated", OnPlayerUpdated);
    }

    /// <summary>
    /// The two object groups are always shown opposite each other.
    /// </summary>
    private void SetButtonActive(bool active)
    {
        if (active)
        {
            button.interactable = true;
            foreach (GameObject activeObject in activeObjects)
            {
                activeObject.SetActive(true);
            }
            foreach (GameObject inactiveObject in inactiveObjects)
            {
                inactiveObject.SetActive(false);
            }
        }
        else
        {
            button.interactable = false;
            foreach (GameObject activeObject in activeObjects)
            {
                activeObject.SetActive(false);
            }
            foreach (GameObject inactiveObject in inactiveObjects)
            {
                inactiveObject.SetActive(true);
            }
        }
    }

    private void TimerTick(object payload)
    {
        if (player.progress >= gameSettings.dailySpinLevelActive)
        {
            // Ticks with any other payload type leave the button as it was.
            if (payload is long)
            {
                currentTimestamp = (long)payload;

                // Strictly greater: with last spin 1000 and interval 86400, time 87400 keeps the
                // button off with 0 remaining, and 87401 enables it.
                if (currentTimestamp > (player.dailySpinTimestamp + timeBetweenSpins))
                {
                    SetButtonActive(true);
                }
                else
                {
                    SetButtonActive(false);
                    countdownText.text = TimeConverter.ConvertSecondsToHHMMSS((player.dailySpinTimestamp + timeBetweenSpins) - currentTimestamp);
                }
            }
        }
        else
        {
            countdownText.text = "Klar bane 5!";
            SetButtonActive(false);
        }
    }

    private void ButtonClicked()
    {
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "DailySpinPopup" });
    }

    private void OnPlayerUpdated(object payload)
    {
        // Other payload types keep the cached player.
        if (payload is Player)
        {
            player = payload as Player;
        }
    }
}
