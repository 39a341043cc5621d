/*
 * Connects the game model to the views. When a new game is announced, it hands the game to the
 * board, starts the music and begins forwarding Move interactions to game.PlayMove, broadcasting
 * the results for the other views. On game over it sums the hints, builds the end-of-game data,
 * stops forwarding moves and dispatches that data.
 */
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using UnityEngine;

namespace MidaVel.WordGame.Views
{
	public class GameView : MonoBehaviour
	{
		public Game<WordGameData> game;

		public GameBoard gameBoard;

		private void OnEnable()
		{
			Notifications.Instance.Register("On New Game", OnNewGame);
			Notifications.Instance.Register("Game Is Over", GameOver);
		}

		private void OnDisable()
		{
			Notifications.Instance.Unregister("On New Game", OnNewGame);
			Notifications.Instance.Unregister("Game Is Over", GameOver);
		}

		private void OnDestroy()
		{
			// The interaction listener is added per game in OnNewGame rather than in OnEnable, so
			// it is also removed here.
			Notifications.Instance.Unregister("On Interaction", OnInteraction);
		}

		public void OnNewGame(object payload)
		{
			if (payload is Game<WordGameData>)
			{
				game = payload as Game<WordGameData>;
				gameBoard.NewGame(game);

				SoundManager.Instance.PlayMusic("IngameLoop");
				// Moves are played only between a new game and game over; GameOver removes this
				// listener again.
				Notifications.Instance.Register("On Interaction", OnInteraction);

				Notifications.Instance.Dispatch("Lock VP Count", true);
			}
		}
		
		private void GameOver(object payload)
		{
			WordGameData data = game.GameData as WordGameData;
			WordGameLevel level = game.Level as WordGameLevel;

			int totalHints = 0;

			if (data.hintsGiven != null)
			{
				foreach (int hint in data.hintsGiven)
				{
					// Each entry is a count, so hints of {1, 0, 2} give 3.
					totalHints += hint;
				}
			}

			GameController.GameEndData gameEndData = new GameController.GameEndData
			{
				hintsUsed = totalHints,
				levelIndex = BackendAdapter.Instance.GetPlayer().progress,
				movesUsed = data.movesUsed,
				secondsPlayed = Time.time - data.timeStarted,
				wordsInLevel = level.words
			};

			Notifications.Instance.Unregister("On Interaction", OnInteraction);
			Notifications.Instance.Dispatch("On Game Over", gameEndData);
		}

		private void OnInteraction(object payload)
		{
			if (payload is Move move)
			{
				MoveResult[] results = game.PlayMove(move);
				Notifications.Instance.Dispatch("On move results generated", results);
			}
		}
	}
}
