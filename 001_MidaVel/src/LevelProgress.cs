/*
 * The level the player is on, in the top bar: "Bane 12" while the twelfth level (progress 11) is
 * played. It is written when the part is switched on and at each "Load Level".
 */
using MidaVel.Plugin.Backend;
using TMPro;
using UnityEngine;

public class LevelProgress : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI label;

    public void SetVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }

    private void OnEnable()
    {
        Notifications.Instance.Register(GameController.NotificationIds.LoadLevel, OnLoadLevel);
        ShowProgress();
    }

    private void OnDisable()
    {
        Notifications.Instance.Unregister(GameController.NotificationIds.LoadLevel, OnLoadLevel);
    }

    private void OnLoadLevel(object payload)
    {
        ShowProgress();
    }

    private void ShowProgress()
    {
        label.text = "Bane " + (BackendAdapter.Instance.GetPlayer().progress + 1);
    }
}
