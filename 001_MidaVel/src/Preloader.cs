/*
 * Startup flow driven by notifications registered in Start. "TermsNeedUpdating" stores
 * permissions, and "DeviceTokenFailed" shows a fixed message popup. "doesGameNeedUpdate" either
 * shows an update message or continues. When it continues, the intro video scene is played once,
 * tracked in PVStorage, before "Game Loaded and Started" is dispatched with GameStartData.
 * Permissions must arrive before StartGame runs for updatedTerms to be true.
 */
using MidaVel.Plugin.Backend;
using MidaVel.Plugin.SignupWizard;
using UnityEngine;
using UnityEngine.Networking;

public class Preloader : MonoBehaviour
{
  private LoadManager loadManager;
  private const string INTROVIDEO = "HasSeenIntroVideo";
  MidaVel.Plugin.SignupWizard.Permission[] permissions;

  private void Start()
  {
    Notifications.Instance.Register("DeviceTokenFailed", OnDeviceTokenFailed);
    Notifications.Instance.Register("doesGameNeedUpdate", DoesGameNeedUpdate);
    Notifications.Instance.Register("TermsNeedUpdating", TermsNeedUpdating);
  }

  void TermsNeedUpdating(object payload)
  {
    if (payload != null) {
      // A null payload is ignored, so any permissions stored earlier are kept.
      permissions = (Permission[])payload;
      print("TERMS NEED UPDATINGGGGGGGG! " + permissions.Length);
    }
  }

  private void OnDeviceTokenFailed(object payload)
  {
    MidaVel.PopupMediator.OpenPopupParameters parameters = new MidaVel.PopupMediator.OpenPopupParameters();
    parameters.PopupName = "MessagePopup";
    parameters.ViewObject = new MidaVel.PopupMediator.MessagePopupVO() {
      Message = "Du er stødt på et problem med vores server. Vær sikker på at du er online og prøv igen om lidt. Vi beklager fejlen."
    };
    Notifications.Instance.Dispatch("OpenPopup", parameters);
  }

  void DoesGameNeedUpdate(object payload)
  {

    // The payload must be a bool. When it is true, startup stops at the message and the game is
    // not started.
    if ((bool)payload) {
      MidaVel.PopupMediator.OpenPopupParameters parameters = new MidaVel.PopupMediator.OpenPopupParameters();
      parameters.PopupName = "MessagePopup";
      parameters.ViewObject = new MidaVel.PopupMediator.MessagePopupVO() {
        Message = "Der er kommet en ny opdatering til spillet og du skal opdatere for at kunne spille videre."
      };
      Notifications.Instance.Dispatch("OpenPopup", parameters);
    } 
    else 
    {
      loadManager = LoadManager.Instance;
      // The flag defaults to false, so the first run loads the intro scene and plays the video.
      // Later runs start directly.
      bool hasSeenIntroVideo = PVStorage.GetBool(INTROVIDEO, false);
      if (hasSeenIntroVideo) {
        StartGame();
      } 
      else {
        loadManager.GetScene(LoadManager.SceneNames.INTROVIDEO, () => {
          // The callback runs after the intro scene is active and depends on that scene containing
          // a PVVideoPlayer.
          PVVideoPlayer player = FindObjectOfType<PVVideoPlayer>();
          player.Play(OnIntroVideoEnded);
        });
      }
    }
  }

  private void StartGame() 
  {
    bool termsUpdated = false;
    bool firstStart = false;

    Application.targetFrameRate = MainApplication.FRAME_RATE;
    
    if (permissions != null) {
      termsUpdated = true;
    }
    // The flag is absent on the first start and then stored as true, so firstStart is true only
    // once per installation.
    firstStart = !PVStorage.GetBool("Suppedas.HasPlayedGame", false);
    if (firstStart) {
      PVStorage.SetBool("Suppedas.HasPlayedGame", true);
    }
    GameStartData data = new GameStartData() {
      firstStart = firstStart,
      updatedTerms = termsUpdated
    };
    // This literal equals NotificationIds.GameEvents.GameLoadedAndStarting, so listeners may use
    // either.
    Notifications.Instance.Dispatch("Game Loaded and Started", data);
  }

  private void OnIntroVideoEnded(bool success)
  {
    // The flag is set whatever success reports, so the video is not played again after a failed
    // run.
    PVStorage.SetBool(INTROVIDEO, true);
    StartGame();
  }
}

/// <summary>
/// Payload for "Game Loaded and Started". updatedTerms is true when a non-null TermsNeedUpdating
/// payload arrived before StartGame.
/// </summary>
public class GameStartData
{
  public bool firstStart;
  public bool updatedTerms;
}
