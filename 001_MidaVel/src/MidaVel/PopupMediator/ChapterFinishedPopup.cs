/*
 * Shows the chapter-end popup with the coins earned from its view object, a character trigger, a
 * sound and confetti. After the show transition finishes and a further 1.5 seconds pass, it flies
 * the coin to the top-bar coin and animates the coin text. Each is deactivated by its animation
 * callback. The popup can be shown again, so the positions captured through the AnimateTo
 * callbacks are used by the next Show to restore the coin and text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MidaVel.Plugin.Backend;
using TMPro;
using MidaVel.Interface;
using PVBackendLogic.Events;


namespace MidaVel.PopupMediator
{
	public class ChapterFinishedPopup : Popup<ChapterFinishedPopupVO>
	{
		[SerializeField]
		private TextMeshProUGUI coinsEarned;
		[SerializeField]
		private Animator perAnim;
		[SerializeField]
		private GameObject topbarPrefab;
		[SerializeField]
		private ParticleSystem confettiParticles;
		[SerializeField]
		private PopupButton button;
		[SerializeField]
		private Animatable coin;
		[SerializeField]
		private Transform endpoint;
		private Vector2 coinStartPoint;
		private Vector2 coinTextStartPoint;
		private ChapterFinishedPopupVO vo;
		private Animator textBounceAnim;

		public override void Show(object viewObject)
		{
			base.Show(viewObject);
			// Throws InvalidCastException if the view object is not a ChapterFinishedPopupVO.
			vo = (ChapterFinishedPopupVO)viewObject;

			coinsEarned.text = "+" + vo.coinsEarned.ToString();

			perAnim.SetTrigger("Mums");

			SoundManager.Instance.PlaySound("GameWon");

			// Stopping first makes the confetti restart from the beginning even if it is still
			// playing.
			confettiParticles.Stop();
			confettiParticles.Play();
			// coinStartPoint stays zero until a coin animation has recorded it, so the first Show
			// keeps the prefab layout. A captured position of exactly zero would also skip this
			// reset.
			if (coinStartPoint != Vector2.zero)
			{
				coin.GetComponent<RectTransform>().anchoredPosition = coinStartPoint;
				coin.transform.localScale = Vector3.one;
				coinsEarned.GetComponent<RectTransform>().anchoredPosition = coinTextStartPoint;
			}
			coin.gameObject.SetActive(true);
			coinsEarned.gameObject.SetActive(true);
			coinsEarned.color = Color.white;
			// The close handler is rebound on every Show.
			availableActions[button.uiAction] = (o) =>
			{
				OnCloseClick();
			};
		}

		protected override void OnShowComplete()
		{
			base.OnShowComplete();
			StartCoroutine(WaitToAnimate());
		}

		private IEnumerator WaitToAnimate()
		{
			yield return new WaitForSeconds(1.5f);
			ObjectAnimation coinAnimation = new AnimateTo(
			IngameTopbar.Instance.coin.transform.position,
			this.coin,
			"Animations/UI/CoinFly",
			null,
			() => {
				coinStartPoint = coin.GetComponent<RectTransform>().anchoredPosition;
			}, false)
			{
				// The coin is deactivated here and reactivated by the next Show.
				callback = () =>
				{
					coin.gameObject.SetActive(false);
				}
			};
			coinAnimation.Play(this);

			Animatable textAnim = coinsEarned.GetComponent<Animatable>();
			ObjectAnimation textAnimation = new AnimateTo(
			textAnim, "Animations/UI/TextUpFade",() => { coinTextStartPoint = coinsEarned.GetComponent<RectTransform>().anchoredPosition;})
			{
				callback = () =>
				{
					// The text is deactivated here and reactivated, with its colour reset to
					// white, by the next Show.
					coinsEarned.gameObject.SetActive(false);
				}
			};
			textAnimation.Play(this);

		}

		public override void Hide()
		{
			base.Hide();
			perAnim.SetTrigger("Reset");
		}
	}
}
