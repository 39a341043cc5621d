/*
 * The bar at the top of the start screen, with the coins widget; coin is where earned coins fly to
 * (the invite reward). Instance is the bar of the loaded start screen, null elsewhere.
 */
using UnityEngine;

public class SplashTopbar : MonoBehaviour
{
    public static SplashTopbar Instance { get; private set; }

    public Transform coin;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
