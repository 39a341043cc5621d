/*
 * Win popup. Show triggers the "Win" animator state, plays the win sound, restarts the confetti
 * and fades out the in-game music. Hide sets "Reset" so that the next Show starts from the same
 * state.
 */
using MidaVel.Plugin.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.PopupMediator
{
  public class GameFinishedPopup : Popup<GameFinishedPopupVO>
  {

    [SerializeField]
    private Animator perAnim;
    [SerializeField]
    private ParticleSystem confettiParticles;

    private GameFinishedPopupVO vo;
    private Animator textBounceAnim;


    public override void Show(object viewObject)
    {
      base.Show(viewObject);

      vo = (GameFinishedPopupVO)viewObject;
      
      perAnim.SetTrigger("Win");

      SoundManager.Instance.PlaySound("GameWon");
      // Stopping before Play makes a repeated Show restart the emission rather than continue a
      // running one.
      confettiParticles.Stop();
      confettiParticles.Play();

      SoundManager.Instance.StopMusic("IngameLoop", 0.5f);
    }

    public override void Hide()
    {
      base.Hide();

      perAnim.SetTrigger("Reset");
    }
  }
}
