/*
 * Keeps the in-game background showing the sprite of the player's current soup: it is set once in
 * Start and again on every LoadLevel notification, ignoring the payload.
 */
using UnityEngine;
using UnityEngine.UI;

using MidaVel.Plugin.Backend;

public class InGameBackground : MonoBehaviour
{
    [SerializeField]
    private Image image;

    private int curIdx;

    private void OnEnable()
    {
        Notifications.Instance.Register(GameController.NotificationIds.LoadLevel, OnLevelLoaded);
    }

    private void OnDisable()
    {
        Notifications.Instance.Unregister(GameController.NotificationIds.LoadLevel, OnLevelLoaded);
    }
    
    private void Start()
    {
        OnLevelLoaded(null);
    }

    private void OnLevelLoaded(object payload)
    {
        // curIdx must be a valid index into the soups list, or the lookup throws.
        curIdx = BackendAdapter.Instance.GetPlayer().currentSoup;
        image.sprite = SingletonAsset<SoupHelper>.Instance.soups[curIdx].sprite;
    }
}
