/*
 * Groups string constants into nested classes by area (settings toggles, UI clicks and game flow
 * events), so senders and listeners of notifications share one spelling of each event key. The
 * string values, not the constant names, must match. For example, Preloader dispatches the literal
 * "Game Loaded and Started", which equals GameEvents.GameLoadedAndStarting.
 */
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.UI;

namespace GameTemplate
{
  public class NotificationIds
  {
    public class Settings
    {
      public const string ToggleSound = "ToggleSound";
      public const string ToggleMusic = "ToggleMusic";
      public const string TogglePushNotifications = "TogglePushNotifications";
    }

    public class UI
    {
      /// <summary>
      /// Some values contain spaces and some do not, and matching is by the exact string, so case
      /// and spacing count.
      /// </summary>
      public const string PlayButtonSound = "Play Button Sound";

      public const string VoucherPointsClicked = "VoucherPointsClicked";
      public const string LogInClicked = "LogInClicked";
      public const string OpenSignupFlow = "OpenSignupFlow";
      public const string IAPShopClicked = "IAPShopClicked";
      public const string StartGameClicked = "StartGameClicked";
      public const string StartLevelClicked = "StartLevelClicked";
    }

    public class GameEvents
    {
      public const string OnNewGame = "On New Game";
      public const string GameLoadedAndStarting = "Game Loaded and Started";
      /// <summary>
      /// The value is "SetLevel", not the constant's name, so any code that dispatches or listens
      /// by literal must use "SetLevel".
      /// </summary>
      public const string InitGame = "SetLevel";
      public const string RequestStartGame = "Request Start Game";
      public const string RequestContinue = "Request Continue Game";
      public const string RequestGameEnd = "Request Game End";
      public const string EndGame = "Game End";
      public const string ContinueGame = "Continue Game";
      public const string PlayerOutOfLives = "PlayerOutOfLives";
      public const string StartGame = "Game Started";
      public const string LoadGameOver = "Load GameOver";
      public const string BoostersUpdated = "BoostersUpdated";
      public const string RewardPlayer = "Reward Player";
      public const string GiveExtraLife = "Give extra life";
      public const string GiveExtraPoints = "GiveExtraPoints";
      public const string DAILY_SPIN_CLICKED = "Daily Spin Button Clicked";
      public const string DAILY_SPIN_REWARD = "Daily Spin Reward"; 
    }
  }
}
