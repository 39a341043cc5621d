/*
 * Wires a button so that it plays a shuffle move in the current word game and broadcasts the
 * resulting move results.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MidaVel.WordGame.Gamelogic;
using MidaVel.Plugin.Backend;

public class ShuffleButton : MonoBehaviour {

    Button button;

    Game<WordGameData> game;
    // Use this for initialization
    void OnEnable () {
        Notifications.Instance.Register("On New Game", OnNewGame);
        Notifications.Instance.Register("Lock Gameboard", LockInteraction);
	}

    void OnDisable()
    {
        Notifications.Instance.Unregister("On New Game", OnNewGame);
        Notifications.Instance.Unregister("Lock Gameboard", LockInteraction);
    }

    void LockInteraction (object payload)
    {
        // Removes every click listener, so the button stays inert until a new game adds one back.
        button.onClick.RemoveAllListeners();
    }

    void OnNewGame (object payload)
    {
        if(payload is Game<WordGameData>)
        {
            game = payload as Game<WordGameData>;
            button = GetComponent<Button>();
            button.onClick.AddListener( delegate
            {
                MoveResult[] moveResults = game.PlayMove(new Move()
                {
                    moveType = MoveType.Shuffle
                });

                // The results are sent as a notification rather than applied here, so that other
                // listeners update the board.
                Notifications.Instance.Dispatch("On move results generated", moveResults);
            });
        }
    }
}
