/*
 * On "Game Loaded and Started" it loads the level controller, then the Splash scene. The scene's
 * callback opens the pre-signup popup for users without an account; otherwise it opens the signup
 * popup at its terms page when the start data reports updated terms.
 */
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using MidaVel.PopupMediator;
using PVBackendLogic.Interfaces;
using UnityEngine;

public class GameInitialization : MonoBehaviour
{
    private void OnEnable()
    {
        Notifications.Instance.Register("Game Loaded and Started", Initialize);
    }

    private void OnDisable()
    {
        Notifications.Instance.Unregister("Game Loaded and Started", Initialize);
    }

    void Initialize(object payload)
    {
        // The payload must be GameStartData, else the cast throws.
        var data = (GameStartData)payload;
        var controller = FindObjectOfType<LevelController>();
        controller.Load(false);
        LoadManager.Instance.GetScene("Splash", () =>
        {
            if (!IdentityBackend.Instance.HasPVUser)
            {
                PopupUtility.OpenPopup("PreSignupPopup", null);
            }
            else if (data.updatedTerms)
            {
                PopupUtility.OpenPopup("SignupPopup",
                    new SignupPopupVO {goToTermsDirectly = true});
            }
        });
    }
}
