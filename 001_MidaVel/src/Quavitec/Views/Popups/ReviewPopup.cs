/*
 * Star-rating popup. Awake binds each button's uiAction to a handler. Rate and the four- and
 * five-star choices open the store page, and those star choices light that many stars and close
 * the popup at once. One to three stars light their stars, wait a second in a coroutine, then open
 * "ReviewTextPopup" for written feedback and hide the remaining stars. Close and remind-me both
 * dispatch "ClosePopup" with the action's argument.
 */
using System.Collections;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quavitec.Views.Popups
{
    public class ReviewPopup : Popup
    {
        [SerializeField] protected PopupButton Rate;
        [SerializeField] protected PopupButton Remindme;
        [SerializeField] protected PopupButton closeButton;
        [SerializeField] protected PopupButton Star1;
        [SerializeField] protected PopupButton Star2;
        [SerializeField] protected PopupButton Star3;
        [SerializeField] protected PopupButton Star4;
        [SerializeField] protected PopupButton Star5;
        [SerializeField] protected TextMeshProUGUI TitelRate;
        [SerializeField] protected TextMeshProUGUI TextRate;
        [SerializeField] private Image[] stars;
        /// <summary>
        /// Indexed 0 to 4, so it needs at least five entries; fewer throw IndexOutOfRangeException
        /// when a star is chosen.
        /// </summary>
        [SerializeField] private Animator[] starAnimators;
        private int starCount;

        public override void Awake()
        {
            base.Awake();
            availableActions[Rate.uiAction] = o => RateMe();
            availableActions[closeButton.uiAction] = o => Notifications.Instance.Dispatch("ClosePopup", o);
            availableActions[Remindme.uiAction] = o => Notifications.Instance.Dispatch("ClosePopup", o);
            availableActions[Star1.uiAction] = o => StarRateOne();
            availableActions[Star2.uiAction] = o => StarRateTwo();
            availableActions[Star3.uiAction] = o => StarRateThree();
            availableActions[Star4.uiAction] = o => StarRateFour();
            availableActions[Star5.uiAction] = o => StarRateFive();
        }

        /// <summary>
        /// Unlike the star handlers, this leaves the popup open.
        /// </summary>
        private void RateMe()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.wordgame");
        }
        
        /// <summary>
        /// Runs as a coroutine, so the chosen stars show for a second before the text popup opens.
        /// </summary>
        public void StarRateOne()
        {
            StartCoroutine(DelayOneStar());
        }

        public void StarRateTwo()
        {
            StartCoroutine(DelayTwoStars());
        }

        public void StarRateThree()
        {
            StartCoroutine(DelayThreeStars());
        }

        public void StarRateFour()
        {
            starAnimators[0].gameObject.SetActive(true);
            starAnimators[1].gameObject.SetActive(true);
            starAnimators[2].gameObject.SetActive(true);
            starAnimators[3].gameObject.SetActive(true);
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.wordgame");
            // The fifth star is switched off so exactly four show.
            starAnimators[4].gameObject.SetActive(false);
            PopupUtility.ClosePopup("ReviewPopup");
        }

        public void StarRateFive()
        {
            starAnimators[0].gameObject.SetActive(true);
            starAnimators[1].gameObject.SetActive(true);
            starAnimators[2].gameObject.SetActive(true);
            starAnimators[3].gameObject.SetActive(true);
            starAnimators[4].gameObject.SetActive(true);
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.wordgame");
            PopupUtility.ClosePopup("ReviewPopup");
        }
        
        /// <summary>
        /// WaitForSeconds uses scaled time, so a time scale of 0 holds the coroutine. Deactivating
        /// the popup during the wait stops the coroutine, and the text popup does not open.
        /// </summary>
        public IEnumerator DelayOneStar()
        {
            starAnimators[0].gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
            PopupUtility.OpenPopup("ReviewTextPopup", null);
            // Higher stars are switched off only after the wait, so stars lit by an earlier choice
            // stay visible during it.
            starAnimators[1].gameObject.SetActive(false);
            starAnimators[2].gameObject.SetActive(false);
            starAnimators[3].gameObject.SetActive(false);
            starAnimators[4].gameObject.SetActive(false);
        }

        /// <summary>
        /// As DelayOneStar, lighting the first two stars and clearing stars three to five after the
        /// wait.
        /// </summary>
        public IEnumerator DelayTwoStars()
        {
            starAnimators[0].gameObject.SetActive(true);
            starAnimators[1].gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
            PopupUtility.OpenPopup("ReviewTextPopup", null);
            starAnimators[2].gameObject.SetActive(false);
            starAnimators[3].gameObject.SetActive(false);
            starAnimators[4].gameObject.SetActive(false);
        }

        /// <summary>
        /// As DelayOneStar, lighting three stars and clearing the last two after the wait.
        /// </summary>
        public IEnumerator DelayThreeStars()
        {
            starAnimators[0].gameObject.SetActive(true);
            starAnimators[1].gameObject.SetActive(true);
            starAnimators[2].gameObject.SetActive(true);
            yield return new WaitForSeconds(1);
            PopupUtility.OpenPopup("ReviewTextPopup", null);
            starAnimators[3].gameObject.SetActive(false);
            starAnimators[4].gameObject.SetActive(false);
        }
    }
}
