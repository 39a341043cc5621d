/*
 * Unity runs InitializeSystems once after the first scene has loaded. It builds a player proxy and
 * an IAP mediator with new product data, keeps both in the static list, and then starts the popup,
 * sound and UI action mediators.
 */
using System.Collections.Generic;
using MidaVel.Plugin;
using MidaVel.PopupMediator;
using PVBackendLogic;
using UnityEngine;
using MidaVel.UIActions;

public static class Bootstrap {

    static List<object> systems = new List<object>();
    
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void InitializeSystems()
    {
        systems.Add(new PlayerProxy(() =>
        {
            // The proxy gets a factory instead of a player, so each call falls back to a new
            // Player while no backend adapter instance exists.
            if(BackendAdapter.Instance != null)
                return BackendAdapter.Instance.GetPlayer();
            else return new Player();
        }));

        IAPProductData iapProductData = new IAPProductData();
        systems.Add(new IAPMediator( iapProductData ));
        
        PopupMediator.Initialize();
        SoundMediator.Initialize();
		UIActionMediator.Initialize ();
    }

}
