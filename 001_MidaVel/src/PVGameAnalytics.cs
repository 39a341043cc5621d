/*
 * Initializes the GameAnalytics SDK when this component starts.
 */
using PVBackendLogic.Interfaces;
using MidaVel.Plugin.Backend;
using UnityEngine;
using GameAnalyticsSDK;
using MidaVel.Interface;

public class PVGameAnalytics : MonoBehaviour {
    // Use this for initialization
    void Start () {
        GameAnalytics.Initialize();   
    }
}
