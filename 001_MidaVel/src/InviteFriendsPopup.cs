/*
 * Shows a popup where the player can share an invite, and grants a reward once enough time has
 * passed since their last invite reward. A backend "TimerTick" notification supplies the current
 * time, and each tick toggles the available or unavailable UI. Pressing invite starts sharing and
 * sets a flag. Regaining focus with that flag set and a reward available plays particles, spawns
 * flying coins and dispatches an InviteRewardEvent carrying the timestamp.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PVBackendLogic.Events;
using MidaVel.PopupMediator;
using TMPro;

[RequireComponent(typeof(ShareHelper))]
public class InviteFriendsPopup : Popup {

    const float START_PITCH = 1f;
    const float PITCH_INCREASE = 0.1f;
    const int COINS_TO_SPAWN = 5;
    const float COINS_PER_SEC = 8f;

    [Header ("References")]
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private PopupButton inviteFriendsButton;
    [SerializeField]

    private ParticleSystem rewardParticles;
    [SerializeField]
    private TextMeshProUGUI buttonText;
    [SerializeField]
    private GameObject coinPrefab;
    [SerializeField]
    private Transform coinGraphic;

    [Header ("Rewards available/unavailable")]
    [SerializeField]
    private string buttonTextAvailable;
    [SerializeField]
    private string buttonTextUnavailable;
    [SerializeField]
    private GameObject[] availableObjects;
    [SerializeField]
    private GameObject[] unavailableObjects;

    private bool isRewardAvailable = false;
    private bool hasPressedInvite = false;
    /// <summary>
    /// Set while SpawnCoins runs, so SetRewardAvailable(false) leaves the available objects shown
    /// until the coins finish.
    /// </summary>
    private bool isRewardRoutineRunning = false;

    /// <summary>
    /// Latest time from a tick, compared with the player's invite timestamp and sent with the
    /// reward event.
    /// </summary>
    private long timestamp;
    private long timeBetweenInvites;

    private ShareHelper share;
    private Player player;

    public override void Awake() {
        base.Awake();
        availableActions[inviteFriendsButton.uiAction] = (o) => {InviteClicked();};
        share = GetComponent<ShareHelper>();
    }

    public override void Show(object viewObject)
    {
        base.Show(viewObject);
        timestamp = BaseEvent.GetTime;
        player = BackendAdapter.Instance.GetPlayer();
        // Running one tick right away sets the correct UI state without waiting for the next
        // notification.
        TimerTick(timestamp);
    }

    void OnEnable() {
        hasPressedInvite = false;
        closeButton.onClick.AddListener(CloseClicked);
        rewardParticles.Stop();
        MidaVel.Plugin.Backend.Notifications.Instance.Register("TimerTick", TimerTick);
        timeBetweenInvites = BackendAdapter.Instance.GetGameSettings().timeBetweenInvites;
    }

    void OnDisable() {
        closeButton.onClick.RemoveListener(CloseClicked);
        MidaVel.Plugin.Backend.Notifications.Instance.Unregister("TimerTick", TimerTick);
    }

    void OnApplicationFocus(bool focus) {
        // Returning focus after pressing invite is what counts as having shared; clearing
        // availability at once keeps a second focus change from rewarding twice.
        if(hasPressedInvite && focus && isRewardAvailable) {
            RewardPlayer();
            SetRewardAvailable(false);
        }
    }

    void TimerTick (object payload) {
        if(payload is long) {
            timestamp = (long)payload;

            // Strictly greater: with a last invite at 1000 and a gap of 3600, the reward becomes
            // available from 4601 on.
            if(timestamp > player.inviteTimestamp + timeBetweenInvites) {
                SetRewardAvailable(true);
            } else {
                SetRewardAvailable(false);
            }
        }
    }

    void SetRewardAvailable (bool available) {
        if(available) {
            isRewardAvailable = true;
            buttonText.text = buttonTextAvailable;
            foreach(GameObject g in availableObjects) {
                g.SetActive(true);
            }
            foreach(GameObject g in unavailableObjects) {
                g.SetActive(false);
            }
            // Once available, ticks are ignored until RewardPlayer registers again, so this state
            // cannot switch back on its own.
            MidaVel.Plugin.Backend.Notifications.Instance.Unregister("TimerTick", TimerTick);
        } else {
            isRewardAvailable = false;
            buttonText.text = buttonTextUnavailable;
            if(isRewardRoutineRunning) { return; }
            foreach(GameObject g in availableObjects) {
                g.SetActive(false);
            }
            foreach(GameObject g in unavailableObjects) {
                g.SetActive(true);
            }
        }
    }

    void RewardPlayer () {
        rewardParticles.Play();
        StartCoroutine(SpawnCoins(COINS_TO_SPAWN,COINS_PER_SEC));
        // Registering again lets ticks resume comparing the time against the player's invite
        // timestamp.
        MidaVel.Plugin.Backend.Notifications.Instance.Register("TimerTick", TimerTick);
        
        MidaVel.Plugin.Backend.Notifications.Instance.DispatchGameEvent(new InviteRewardEvent(){ timestamp = this.timestamp });
    }

    void InviteClicked() {
        hasPressedInvite = true;
        share.ShareInvite();
    }

    void CloseClicked() {
        SoundManager.Instance.PlaySound ("ButtonClick");
        base.OnCloseClick();
    }

    IEnumerator SpawnCoins (int coinsToSpawn, float coinsPerSecond) {
        isRewardRoutineRunning = true;
        float spawnCounter = 0;
        float pitch = START_PITCH;
        // Spreads the coins over coinsToSpawn/coinsPerSecond seconds; with 5 coins at 8 per second
        // the loop runs for 0.625 seconds.
        for(float i = 0; i< coinsToSpawn/coinsPerSecond; i+=Time.deltaTime) {
            spawnCounter += coinsPerSecond * Time.deltaTime;
            // Spawns ceil(spawnCounter) - 1 coins per frame: a counter of 1.3 spawns one coin, and
            // the fraction 0.3 carries into the next frame.
            for(int j = 1; j < spawnCounter; j++) {
                var coinsInstance = Instantiate(coinPrefab, coinGraphic.position, Quaternion.identity, closeButton.transform.parent);
                var coinAnimatable = coinsInstance.AddComponent<Animatable>();
                var coinPosition = (SplashTopbar.Instance == null ? IngameTopbar.Instance.coin.position : SplashTopbar.Instance.coin.position);
                var coinsAnimation = new AnimateTo(
                    coinPosition,
                    coinAnimatable,
                    AnimationLibrary.UI.voucherCoinFlyUp,
                    null,
                    null,
                    false) { callback = () => {
                        Destroy(coinsInstance);
                        SoundManager.Instance.PlaySound("CoinShort", pitch: pitch);
                        // Pitch is shared by every coin's callback, so each landing coin sounds
                        // one step higher than the one before.
                        pitch += PITCH_INCREASE;
                    } };
                coinsAnimation.Play(this);
            }
            spawnCounter -= Mathf.Floor(spawnCounter);
            yield return null;
        }
        isRewardRoutineRunning = false;
    }

}
