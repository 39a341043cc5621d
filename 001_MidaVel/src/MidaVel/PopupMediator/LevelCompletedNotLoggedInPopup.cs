/*
 * Shows the level-complete result to a player who is not logged in. It fills the voucher ad and
 * the topbar like the logged-in variant, but counts into the vouchersEarned label, spawns no coins
 * and offers no ad doubling. The voucher link actions open the voucher only for a logged-in,
 * online user. The register button always opens the pre-signup popup.
 */
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using TMPro;
using MidaVel.UIActions;

namespace MidaVel.PopupMediator
{
	/// <summary>
	/// A view that shows default information about a voucher and a button to show the details + code.
	/// </summary>
	public class LevelCompletedNotLoggedInPopup : Popup<LevelCompletedNotLoggedInPopupVO>
	{

		public VoucherAdUI voucherAdUI;
		
		[SerializeField]
		private PopupButton closeButton;
		[SerializeField]
		private PopupButton nextButton;
		[SerializeField]
		private PopupButton registerButton;
		[SerializeField]
		private VoucherAdUI voucherAd;
		[SerializeField]
		private TextMeshProUGUI voucherPoints;
		[SerializeField]
		private TextAnimation vouchersTextAnim;
		[SerializeField]
		private TextMeshProUGUI vouchersEarned;
		[SerializeField]
		private TextMeshProUGUI adTitle;
		[SerializeField]
		private TextMeshProUGUI adPrice;

		/// <summary>
		/// Show sets this field and OnShowComplete reads it.
		/// </summary>
		private LevelCompletedNotLoggedInPopupVO vo;

		private Animator textBounceAnim;


		public override void Show(object viewObject)
		{
			base.Show(viewObject);

			vo = (LevelCompletedNotLoggedInPopupVO)viewObject;


			IngameTopbar.Instance.SetProgressVisible(false);
			IngameTopbar.Instance.SetVouchersVisible(true);

			// Only the vouchersEarned label is reset; voucherPoints is left as it is.
			vouchersEarned.text = "0";

			if(vo.voucherData != null)
			{
				voucherAdUI.SetVoucherData(vo.voucherData, VoucherAdService.image);
            
				adTitle.text = vo.voucherData.details.Find(v => v.language == "en")?.title;
				adPrice.text = vo.voucherData.price.ToString("N0");
			}
			else
			{
				adTitle.text = string.Empty;
				adPrice.text = string.Empty;
			}

			// Start riled up music
			SoundManager.Instance.PlayMusic(SoundNames.Music.IngameLoop, 0.5f);
		}

		protected override void OnShowComplete()
		{
			base.OnShowComplete();
        
			textBounceAnim = vouchersTextAnim.GetComponent<Animator>();
        
			// Counts vouchersEarned from 0 up to the earned amount and triggers the bounce only
			// when an Animator is present.
			vouchersTextAnim.PlayAnimation(vouchersEarned, (int)vo.vouchersEarned, 0, SoundNames.Sounds.CoinPling, 5, 0.001f, () => {
            
				if (textBounceAnim != null)
					textBounceAnim.SetTrigger("Bounce");
				else Debug.LogWarning("Bounce animator for the popup " + gameObject.name + " doesn't exist!");
			}, true);
        
		}

		public override void Hide()
		{
			base.Hide();
		}

		public override void Awake()
		{
			base.Awake();

			availableActions["goToUrl"] = OnButtonClick;
			availableActions["arrow-goToUrl"] = OnButtonClick;
        
			availableActions[closeButton.uiAction] = o => {
				OnCloseClick();
				Debug.Log("Close");
			};
        
			availableActions[nextButton.uiAction] = o =>
			{
				OnCloseClick();
				Debug.Log("Close");
			};
        
			availableActions[registerButton.uiAction] = o =>
			{
				Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "PreSignupPopup" });

				// The one-shot listener reacts to the next login status change only; a true
				// payload is just logged here.
				Notifications.RegisterOneShot("LoginStatusChanged", (loggedIn) =>
				{
					if((bool)loggedIn)
					{
						PVLog.Log("Player logged in!", Color.magenta);
					}
				});
			};


		}

		public void OnButtonClick(object o)
		{
			Debug.Log(IdentityBackend.Instance.HasPVUser);
			// The voucher opens only when a user exists and the network is reachable; otherwise
			// the pre-signup popup opens.
			if(IdentityBackend.Instance.HasPVUser && Application.internetReachability != NetworkReachability.NotReachable)
			{
				voucherAdUI.OnVoucherClicked();
			}
			else
			{
				Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "PreSignupPopup" });
			}
		}
    

	}
}
