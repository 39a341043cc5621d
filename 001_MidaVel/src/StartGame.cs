/*
 * Controller for the start screen. On enable it makes the play button interactable, triggers its
 * "Pressed" animation, hooks up both buttons and starts the menu music loop. Play fades the music,
 * dispatches a button sound, loads the Game scene and only then requests a game start. Settings
 * opens the settings popup.
 */
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.UI;

public class StartGame : MonoBehaviour
{
  [SerializeField]
  private Button PlayButton;

  [SerializeField]
  private Animator PlayAnimator;

  [SerializeField]
  private Button SettingsButton;

  private void OnEnable()
  {
    // Set true on every activation; OnPlayClicked acts only while this flag is true.
    PlayButton.interactable = true;
    PlayAnimator.SetTrigger("Pressed");
    PlayButton.onClick.AddListener(OnPlayClicked);
    SettingsButton.onClick.AddListener(OnSettingsClick);
    SoundManager.Instance.PlayMusic("MelririxLoop");
  }

  private void OnDisable()
  {
    PlayButton.onClick.RemoveListener(OnPlayClicked);    
    SettingsButton.onClick.RemoveListener(OnSettingsClick);    
  }

  private void OnPlayClicked()
  {
    if (PlayButton.interactable)
    {
      PlayButton.interactable = false;
      SoundManager.Instance.StopMusic("MelririxLoop",0.5f);
      Notifications.Instance.Dispatch("Play Button Sound",null);      
      // The start request is dispatched from the load callback, so it fires only after GetScene
      // reports the Game scene ready.
      LoadManager.Instance.GetScene("Game", () =>
      {
        Notifications.Instance.Dispatch("Request Start Game");
      });      
    }
  }
  private void OnSettingsClick()
  {
    PopupUtility.OpenPopup(PopupNames.SettingsPopup);
  }
}
