/*
 * Drives the word game's level flow in the Game scene by reacting to named notifications. A start
 * request picks the level at the player's progress and broadcasts it. A level load builds a Game
 * from that level with the prototype move commands and economy. A game over sends analytics, picks
 * a voucher and opens the finished popup, and popup-closed notifications then chain the finished
 * popup, a level-completed popup, an optional chapter popup and a fade into the next level,
 * possibly after an interstitial ad. The fields carry state between handlers, so LoadLevel must
 * run before GameOver, and GameOver before the popups close.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using PVBackendLogic;
using PVBackendLogic.Interfaces;
using PVBackendLogic.Events;
using MidaVel.Melririx.WordGame.Logic;
using MidaVel.PopupMediator;
using MidaVel.WordGame.Gamelogic;
using MidaVel.WordGame.Gamelogic.Tests;
using System;
using UnityEngine.Networking;
using System.Linq;

public class GameController : MonoBehaviour, PVAdService.IPlayCallback
{
	/// <summary>
	/// Payload expected by the "On Game Over" handler; GameOver stores it so the later popup-close
	/// steps can compute vouchers from its moves and time.
	/// </summary>
	public class GameEndData
	{
		public int levelIndex;
		public int movesUsed;
		public int hintsUsed;
		public float secondsPlayed;
		public string[] wordsInLevel;
	}

	/// <summary>
	/// Seconds the GameFinishedPopup stays up before CloseFinishedPopupAutomatically dispatches
	/// ClosePopup.
	/// </summary>
	private const float CLOSE_FINISHED_DELAY = 2.0f;

	[SerializeField]
	private LevelController levelController = null;
	/// <summary>
	/// Voucher offered in the level-completed popups; set in GameOver, set to null when no close
	/// vouchers are returned, and left unchanged when there is no network.
	/// </summary>
	private VoucherData voucherData;

	/// <summary>
	/// Set by LoadLevel; GameOver and OnPopupClosed read its totalDifficulty, so a level must be
	/// loaded before the game ends.
	/// </summary>
	private WordGameLevel lastActiveLevel;
	private GameEndData lastLevelEndData;
	private float lastLevelSecondsPlayed;
	/// <summary>
	/// Set in GameOver, read when a level-completed popup closes to choose between the chapter
	/// popup and the next level.
	/// </summary>
	private bool isChapter;
	/// <summary>
	/// True between the DailySpinPopup open and close notifications; CheckForDailySpin returns
	/// early while it is set.
	/// </summary>
	private bool isDailySpinOpen;

	/// <summary>
	/// Handlers are registered only while this component is enabled; OnDisable removes the same
	/// five pairs.
	/// </summary>
	private void OnEnable()
	{
		Notifications.Instance.Register("Request Start Game", RequestStartGame);
		Notifications.Instance.Register(NotificationIds.LoadLevel, LoadLevel);
		Notifications.Instance.Register("On Game Over", GameOver);
		Notifications.Instance.Register("ClosedPopup", OnPopupClosed);
		Notifications.Instance.Register("OpenPopup", OnPopupOpened);
	}

	private void OnDisable()
	{
		Notifications.Instance.Unregister("Request Start Game", RequestStartGame);
		Notifications.Instance.Unregister(NotificationIds.LoadLevel, LoadLevel);
		Notifications.Instance.Unregister("On Game Over", GameOver);
		Notifications.Instance.Unregister("ClosedPopup", OnPopupClosed);
		Notifications.Instance.Unregister("OpenPopup", OnPopupOpened);
	}

	private void OnApplicationFocus(bool focus)
	{
		// Regaining focus rechecks the daily spin, but only in the scene named "Game".
		if(focus)
		{
			if(SceneManager.GetActiveScene().name == "Game")
			{
				CheckForDailySpin();
			}
		}
	}

	private void CheckForDailySpin()
	{
		if(isDailySpinOpen)
			return;

		var player = BackendAdapter.Instance.GetPlayer();
		var gameSettings = BackendAdapter.Instance.GetGameSettings();
		// Both conditions must hold: the time since the last spin exceeds the configured interval,
		// and progress has reached the activation level; e.g. with timestamp 1000 and interval 500
		// the popup is queued only once GetTime is above 1500.
		if(BaseEvent.GetTime > player.dailySpinTimestamp + gameSettings.timeBetweenSpins && player.progress >= gameSettings.dailySpinLevelActive)
			StartCoroutine(OpenDailySpinDelayed());
	}

	/// <summary>
	/// The payload is ignored; the level comes from the player's saved progress after levels are
	/// loaded with Load(false), unlike TryReshuffleLevels which passes true.
	/// </summary>
	private void RequestStartGame(object payload)
	{
		levelController.Load(false);
		int index = BackendAdapter.Instance.GetPlayer().progress;
		WordGameLevel levelToLoad = levelController.GetLevel(index);

		IngameTopbar.Instance.SetProgressVisible(true);
		IngameTopbar.Instance.SetVouchersVisible(false);

		Notifications.Instance.Dispatch(NotificationIds.LoadLevel, levelToLoad);
		
		CheckForDailySpin();
	}

	private void LoadLevel(object payload)
	{
		// Payloads that are not a WordGameLevel are ignored, leaving lastActiveLevel unchanged.
		if (payload is WordGameLevel)
		{
			lastActiveLevel = payload as WordGameLevel;
			// Every level gets fresh commands and a fresh economy, since both PrototypeLevel
			// properties build new objects on each read.
			Game<WordGameData> newGame = lastActiveLevel.CreateGame<WordGameData>(PrototypeLevel.PrototypeMoveCommands, PrototypeLevel.Economy);
			// The analytics keyword is the level's longest word, e.g. "foobar" for foo, bar,
			// foobar.
			Notifications.Instance.DispatchGameEvent(new StartLevelEvent()
			{
				index = BackendAdapter.Instance.GetPlayer().progress,
				keyword = GetLongestString(lastActiveLevel.words)
			});
			// Listeners of "On New Game" receive the newly built Game.
			Notifications.Instance.Dispatch("On New Game", newGame);
		}
	}
	private void GameOver(object payload)
	{
		if (payload is GameEndData)
		{
			// With a network connection, one of the vouchers returned by GetCloseVouchers is
			// chosen at random (Random.Range with int bounds excludes the upper bound, so every
			// index is valid) and its first header image is fetched in a coroutine.
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				List<VoucherData> availableVouchers = VoucherAdService.GetCloseVouchers(5);
				if (availableVouchers.Count > 0)
				{
					voucherData = availableVouchers[UnityEngine.Random.Range(0, availableVouchers.Count)];
					StartCoroutine(VoucherAdService.GetImage(voucherData.header_images[0].url));
				}
				else
				{
					voucherData = null;
				}
			}

			lastLevelEndData = payload as GameEndData;

			// The event mixes the payload's stats with lastActiveLevel's difficulty, so it relies
			// on LoadLevel having stored that level.
			Notifications.Instance.DispatchGameEvent(new EndLevelEvent()
			{
				hintsUsed = lastLevelEndData.hintsUsed,
				index = lastLevelEndData.levelIndex,
				keyword = GetLongestString(lastLevelEndData.wordsInLevel),
				movesUsed = lastLevelEndData.movesUsed,
				secondsSpent = lastLevelEndData.secondsPlayed,
				levelTotalDifficulty = lastActiveLevel.totalDifficulty,
				wordsInLevel = lastLevelEndData.wordsInLevel.Length
			});

			int lastWordProgress = BackendAdapter.Instance.GetPlayer().lastLevelCompleted;
			Dictionary<string, int> chapterDictionary = BackendAdapter.Instance.GetGameSettings().chapters;
			// A chapter ends when the settings hold a key two above the finished level index, e.g.
			// levelIndex 18 checks key "20".
			isChapter = chapterDictionary.ContainsKey((lastLevelEndData.levelIndex + 2).ToString());

			Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters()
			{
				PopupName = "GameFinishedPopup",
				ViewObject = new GameFinishedPopupVO()
			});
			// The finished popup is queued to close after CLOSE_FINISHED_DELAY seconds.
			StartCoroutine(CloseFinishedPopupAutomatically(CLOSE_FINISHED_DELAY));

			// Ads are requested here ahead of time so LoadNextLevel can check HasAd later; ad-free
			// players never get an interstitial request.
			if(!BackendAdapter.Instance.GetPlayer().hasBoughtAdFree)
			{
				AdService.Service.RequestAd(PVAdService.AdFormat.Interstitial);
			}
			
			// A rewarded video is requested only when the Melririx service has no video ad ready.
			if (!AdService.MelririxService.HasAd(PVAdService.AdFormat.MelririxVideoAd))
			{
				AdService.Service.RequestAd(PVAdService.AdFormat.RewardedVideo);
			}
		}
	}

	private void OnPopupClosed(object payload)
	{
		// Drives the post-level popup chain; each case reacts to the popup that just closed.
		if (payload is ClosePopupParameters)
		{
			switch((payload as ClosePopupParameters).PopupName)
			{
				case "GameFinishedPopup":
					// The reward inputs come from the stored end data, the "gameSettings" rates
					// and the level's total difficulty; VPCalculator turns them into the voucher
					// count.
					VPTimeOrMoves timeOrMoves = new VPTimeOrMoves
					{
						movesUsed = lastLevelEndData.movesUsed,
						playTime = lastLevelEndData.secondsPlayed,
						voucherRateMinutes = BackendAdapter.Instance.GetObjectData<GameSettings>("gameSettings").vouchersPerMinute,
						voucherRateMoves = BackendAdapter.Instance.GetObjectData<GameSettings>("gameSettings").vouchersPerTurn,
						voucherRateDifficulty = BackendAdapter.Instance.GetObjectData<GameSettings>("gameSettings").vouchersPerDifficulty,
						levelMaxDifficulty = lastActiveLevel.totalDifficulty
					};
					uint vouchersEarned = VPCalculator.GetVPEarnedDifficulty(timeOrMoves);
					// Both popup variants get the same count and voucher; only the popup name
					// depends on whether an identity user exists.
					if (IdentityBackend.Instance.HasPVUser)
					{
						Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters()
						{
							PopupName = "LevelCompletedLoggedInPopup",
							ViewObject = new LevelCompletedLoggedInPopupVO()
							{
								vouchersEarned = vouchersEarned,
								voucherData = voucherData
							}
						});
					}
					else
					{
						Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters()
						{
							PopupName = "LevelCompletedNotLoggedInPopup",
							ViewObject = new LevelCompletedNotLoggedInPopupVO()
							{
								vouchersEarned = vouchersEarned,
								voucherData = voucherData
							}
						});
					}
					break;
				case "LevelCompletedLoggedInPopup":
				case "LevelCompletedNotLoggedInPopup":
					if(isChapter)
					{
						Player player = BackendAdapter.Instance.GetPlayer();
						int soup = player.currentSoup;
						int lastWordProgress = player.lastLevelCompleted;
						Dictionary<string, int> chapterDictionary = BackendAdapter.Instance.GetGameSettings().chapters;

						// The soup advances each time the next progress value is a multiple of 20
						// and wraps to the first soup past the end; e.g. progress 19 gives 20, so
						// soup 4 of 5 soups becomes 5 and wraps to 0.
						if((player.progress + 1) % 20 == 0)
						{
							soup++;
							if(soup >= SingletonAsset<SoupHelper>.Instance.soups.Count)
							{
								soup = 0;
							}
						}

						// Indexing chapters with progress + 1 throws KeyNotFoundException if that
						// key is absent; the same value is sent as coins in the event and shown in
						// the popup.
						Notifications.Instance.DispatchGameEvent(new EndChapterEvent
						{
							newSoupValue = soup,
							coinAddition = chapterDictionary[(player.progress + 1).ToString()]
						});

						Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters()
						{
							PopupName = "ChapterFinishedPopup",
							ViewObject = new ChapterFinishedPopupVO()
							{
								coinsEarned = (uint)chapterDictionary[(player.progress + 1).ToString()],
								nextLevel = SingletonAsset<SoupHelper>.Instance.soups[soup].name.ToString()
							}
						});
					}
					else
					{
						IngameTopbar.Instance.Hide();
						// The next level is swapped in inside the fade callback, so the change
						// happens while the screen is black; ShowNextLevel later fades back to
						// white.
						Transition.Instance.TransitionToBlack(0.35f, delegate () {
							LoadNextLevel();
							IngameTopbar.Instance.SetVouchersVisible(false);
							IngameTopbar.Instance.SetProgressVisible(true);
						});
					}
					break;
				case "ChapterFinishedPopup":
					// Same transition as the non-chapter case above, taken after the chapter
					// popup.
					IngameTopbar.Instance.Hide();
					Transition.Instance.TransitionToBlack(0.35f, delegate () {
						LoadNextLevel();
						IngameTopbar.Instance.SetVouchersVisible(false);
						IngameTopbar.Instance.SetProgressVisible(true);
					});
					break;
				case "DailySpinPopup":
					// Clearing the flag lets the next CheckForDailySpin open the popup again.
					isDailySpinOpen = false;
					break;
			}
		}
	}

	private void OnPopupOpened(object payload)
	{
		if (payload is OpenPopupParameters)
		{
			switch ((payload as OpenPopupParameters).PopupName)
			{
				case "DailySpinPopup":
					isDailySpinOpen = true;
					break;
			}
		}
	}

	/// <summary>
	/// Runs inside a fade to black; it either plays an interstitial, whose OnAdClosed later calls
	/// ShowNextLevel, or calls ShowNextLevel at once.
	/// </summary>
	private void LoadNextLevel()
	{
		Player player = BackendAdapter.Instance.GetPlayer();
		// Reshuffling first means the level picked at progress comes from the reloaded list.
		TryReshuffleLevels();
		WordGameLevel levelToLoad = levelController.GetLevel(player.progress);
		
		Notifications.Instance.Dispatch(NotificationIds.LoadLevel, levelToLoad);

		// An interstitial plays only for players without ad-free, whose progress is strictly above
		// interstitialAdsStartIndex, and when one is already loaded.
		if(!player.hasBoughtAdFree && player.progress > BackendAdapter.Instance.GetGameSettings().interstitialAdsStartIndex && AdService.Service.HasAd(PVAdService.AdFormat.Interstitial))
		{
			Debug.Log("Playing interstitial from GameController");
			// This object is passed as the play callback, so its OnAdClosed handles the end of the
			// ad.
			AdService.Service.RegisterPlayerCallback(this).PlayAd(PVAdService.AdFormat.Interstitial);
		}
		else
		{
			ShowNextLevel();
		}
	}

	private void TryReshuffleLevels()
	{
		if(levelController.MustReshuffle())
		{
			levelController.Load(true);
		}
	}

	/// <summary>
	/// Common end of both LoadNextLevel paths: fades in from black and offers the daily spin.
	/// </summary>
	private void ShowNextLevel()
	{
		Transition.Instance.TransitionToWhite(0.35f, null);
		CheckForDailySpin();
	}

	/// <summary>
	/// Returns the first longest non-null entry; ties keep the earlier one and an empty array gives
	/// an empty string, e.g. {"foo","foobar","bar"} gives "foobar".
	/// </summary>
	private string GetLongestString(string[] strings)
	{
		string longest = string.Empty;
		for(int i = 0; i < strings.Length; i++)
		{
			if(strings[i] != null && strings[i].Length > longest.Length)
			{
				longest = strings[i].Clone() as string;
			}
		}

		return longest;
	}

	/// <summary>
	/// Dispatches ClosePopup with no payload once the delay has passed.
	/// </summary>
	private IEnumerator CloseFinishedPopupAutomatically(float delay)
	{
		yield return new WaitForSeconds(delay);
		Notifications.Instance.Dispatch("ClosePopup", null);
	}

	/// <summary>
	/// The popup opens one second after the check; isDailySpinOpen only becomes true when
	/// OnPopupOpened sees this OpenPopup.
	/// </summary>
	private IEnumerator OpenDailySpinDelayed()
	{
		yield return new WaitForSeconds(1.0f);
		Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters() { PopupName = "DailySpinPopup" });
	}

	#region PVAdService.IPlayCallback

	public void OnAdWatched(PVAdService.AdFormat format)
	{
		// NOTE: IS NOT USED
	}

	/// <summary>
	/// Only the interstitial started in LoadNextLevel continues the level flow; other formats are
	/// ignored.
	/// </summary>
	public void OnAdClosed(PVAdService.AdFormat format)
	{
		if (format != PVAdService.AdFormat.Interstitial)
			return;
		ShowNextLevel();
	}

	public void OnAdWatchStarted(PVAdService.AdFormat format)
	{
		// NOTE: IS NOT USED
	}

	#endregion

	/// <summary>
	/// Notification names shared with other components, such as InGameBackground listening for
	/// LoadLevel.
	/// </summary>
	public static class NotificationIds
	{
		public const string LoadLevel = "Load Level";
	}
}
