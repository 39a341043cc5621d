/*
 * Lets the player spend coins on a hint and makes the button bounce after a quiet spell. The "On
 * New Game" notification wires the click handler, resets the use count and shows the price, while
 * "Lock Gameboard" unwires it. Each click either plays a hint move and broadcasts its results, or
 * opens the shop when coins fall short. A coroutine started in OnEnable drives the bounce from a
 * timer that the input callbacks reset.
 */
using MidaVel.Melririx.WordGame.Logic;
using MidaVel.GameTemplate.Interaction;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class HintButton : MonoBehaviour, IInputHandler
{
    [SerializeField]
    private TextMeshProUGUI costLabel;
    [SerializeField]
    private Animator anim;

    private Button button;
    private Game<WordGameData> game;
    /// <summary>
    /// Price list for the player's current progress tier, indexed by the number of hints used this
    /// game.
    /// </summary>
    private int[] cost;
    private int uses;
    /// <summary>
    /// Seconds left before bouncing, counted down in 0.2 s steps.
    /// </summary>
    private float interactionTimer = 5f;
    private bool interacted;
    private bool isBouncing;
    /// <summary>
    /// True for the first 0.5 s of a bounce, when press and release input is ignored.
    /// </summary>
    private bool grace;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void OnEnable()
    {
        Notifications.Instance.Register("On New Game", OnNewGame);
        Notifications.Instance.Register("Lock Gameboard", LockInteraction);

        StartCoroutine(BounceWait());
    }

    private void OnDisable()
    {
        Notifications.Instance.Unregister("On New Game", OnNewGame);
        Notifications.Instance.Unregister("Lock Gameboard", LockInteraction);

        button.onClick.RemoveAllListeners();
    }

    private void Start()
    {
        // Registers itself as an input handler, so the OnInput callbacks receive board input.
        Notifications.Instance.Dispatch("Register Input", this);
    }

    private void OnClick()
    {
        int cost = GetCost();

        var inventory = BackendAdapter.Instance.GetPlayer().inventory;
        if (BackendAdapter.Instance.GetPlayer().inventory["coins"] >= cost)
        {
            // The event carries the use count before it is incremented, so the first hint reports
            // 0.
            Notifications.Instance.DispatchGameEvent(new UseHintEvent { uses = uses });
            uses++;

            var results = game.PlayMove(new Move { moveType = MoveType.PlayHint });

            Notifications.Instance.Dispatch("On move results generated", results);

            // Refreshed after the increment, so the label shows the price of the next hint.
            costLabel.text = GetCost().ToString();
        }
        else
        {
            PopupUtility.OpenPopup("IAPPurchasePopup", null);
        }
    }

    private void LockInteraction(object payload)
    {
        button.onClick.RemoveAllListeners();
    }

    private int GetCost()
    {
        // Picks the entry with the largest numeric key not above progress + 1; with keys "1" and
        // "10" and progress 4, key "1" is used. Last throws when no key qualifies.
        int progress = BackendAdapter.Instance.GetPlayer().progress + 1;
        var gameSettings = BackendAdapter.Instance.GetGameSettings();

        cost = gameSettings
            .hintCosts
            .OrderBy(pair => int.Parse(pair.Key))
            .Last(pair => int.Parse(pair.Key) <= progress)
            .Value;

        // Past the end of the list the last price repeats: with [10, 20, 30] and 5 uses the cost
        // is 30.
        return uses < cost.Length ? cost[uses] : cost[cost.Length - 1];
    }

    private void OnNewGame(object payload)
    {
        if (payload is Game<WordGameData>)
        {
            button.onClick.AddListener(OnClick);
            game = payload as Game<WordGameData>;
            uses = 0;
            costLabel.text = GetCost().ToString();
        }
    }

    private IEnumerator BounceWait()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.2f);

            // The countdown starts only after a release sets interacted, then keeps running while
            // the timer is at or below zero; 25 ticks take it from 5 to about zero.
            if(interacted || interactionTimer <= 0f)
            {
                interactionTimer -= 0.2f;

                if(interactionTimer <= 0f && !isBouncing)
                {
                    isBouncing = true;
                    anim.SetTrigger("Bounce");
                    // Cleared so that, after the timer is reset, no new countdown begins until the
                    // next release.
                    interacted = false;

                    grace = true;
                    yield return new WaitForSeconds(0.5f);
                    grace = false;

                    yield return new WaitForSeconds(3f);
                    StopBounce();

                    interactionTimer = 5f;
                }
            }
        }
    }

    public void OnInputDown(InputAction action)
    {
        if(grace)
        {
            return;
        }

        // A press outside the grace period ends the bounce early but leaves the timer alone.
        StopBounce();
    }

    public void OnInputMove(InputAction action)
    {
        // Dragging only postpones the bounce; it does not start a countdown.
        interactionTimer = 5f;
    }

    public void OnInputUp(InputAction action)
    {
        if(grace)
        {
            return;
        }

        interacted = true;
        interactionTimer = 5f;
    }

    private void StopBounce()
    {
        if(isBouncing)
        {
            anim.SetTrigger("Stop Bounce");
        }

        isBouncing = false;
    }
}
