/*
 * Turns game notifications into Adjust SDK events while the component is enabled. When player data
 * updates, it compares progress with the last value seen and, on an increase, tries to send a
 * level-milestone event. A successful purchase sends a first-purchase event when the player has no
 * earlier purchase, then count, revenue and per-product events. It also dispatches game events for
 * first purchases and ad removal. The signup wizard result is sent as either a new-user or a
 * logged-in event.
 */
using MidaVel.IAP;
using PVBackendLogic.Events;
using System.Collections.Generic;
using MidaVel.Interface;
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.Purchasing;
using com.adjust.sdk;
using System;

public class PVAdjust : MonoBehaviour
{
    /// <summary>
    /// OnProgressionAdvanced finds CompleteLevel_ members by parsing their names, so renaming them
    /// stops those events.
    /// </summary>
    private enum AdjustEvents
    {
        IAPFistTime,
        IAPCount,
        IAPRevenue,
        CreateNewUser,
        Loggedin,
        CompleteLevel_10,
        CompleteLevel_20,
        CompleteLevel_30,
        CompleteLevel_40,
        CompleteLevel_50,
        CompleteLevel_100,
        CompleteLevel_150,
        CompleteLevel_200,
        CompleteLevel_250,
        CompleteLevel_300,
        CompleteLevel_350,
        CompleteLevel_400,
        CompleteLevel_450,
        CompleteLevel_500
    }
    
    /// <summary>
    /// Every AdjustEvents member has an entry: 19 members and 19 tokens.
    /// </summary>
    static readonly Dictionary<AdjustEvents, string> tokens = new Dictionary<AdjustEvents, string>()
    {
        { AdjustEvents.IAPFistTime, "ADJUST_TOKEN_IAP_FIRST_TIME" },
        { AdjustEvents.IAPCount, "ADJUST_TOKEN_IAP_COUNT" },
        { AdjustEvents.IAPRevenue, "ADJUST_TOKEN_IAP_REVENUE" },
        
        { AdjustEvents.CreateNewUser, "ADJUST_TOKEN_CREATE_NEW_USER" },
        { AdjustEvents.Loggedin, "ADJUST_TOKEN_LOGGED_IN" },

        { AdjustEvents.CompleteLevel_10, "ADJUST_TOKEN_LEVEL_10" },
        { AdjustEvents.CompleteLevel_20, "ADJUST_TOKEN_LEVEL_20" },
        { AdjustEvents.CompleteLevel_30, "ADJUST_TOKEN_LEVEL_30" },
        { AdjustEvents.CompleteLevel_40, "ADJUST_TOKEN_LEVEL_40" },
        { AdjustEvents.CompleteLevel_50, "ADJUST_TOKEN_LEVEL_50" },
        { AdjustEvents.CompleteLevel_100, "ADJUST_TOKEN_LEVEL_100" },
        { AdjustEvents.CompleteLevel_150, "ADJUST_TOKEN_LEVEL_150" },
        { AdjustEvents.CompleteLevel_200, "ADJUST_TOKEN_LEVEL_200" },
        { AdjustEvents.CompleteLevel_250, "ADJUST_TOKEN_LEVEL_250" },
        { AdjustEvents.CompleteLevel_300, "ADJUST_TOKEN_LEVEL_300" },
        { AdjustEvents.CompleteLevel_350, "ADJUST_TOKEN_LEVEL_350" },
        { AdjustEvents.CompleteLevel_400, "ADJUST_TOKEN_LEVEL_400" },
        { AdjustEvents.CompleteLevel_450, "ADJUST_TOKEN_LEVEL_450" },
        { AdjustEvents.CompleteLevel_500, "ADJUST_TOKEN_LEVEL_500" }
    };

    /// <summary>
    /// Looked up for every purchase, so a product type without an entry here throws
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<PVIAPProducts.ProductType, string> iapTokens = new Dictionary<PVIAPProducts.ProductType, string>()
    {
		{ PVIAPProducts.ProductType.DiamondsTier1, "ADJUST_TOKEN_DIAMONDS_TIER_1" },
		{ PVIAPProducts.ProductType.DiamondsTier2, "ADJUST_TOKEN_DIAMONDS_TIER_2" },
		{ PVIAPProducts.ProductType.DiamondsTier3, "ADJUST_TOKEN_DIAMONDS_TIER_3" },
		{ PVIAPProducts.ProductType.DiamondsTier4, "ADJUST_TOKEN_DIAMONDS_TIER_4" },
		{ PVIAPProducts.ProductType.DiamondsTier5, "ADJUST_TOKEN_DIAMONDS_TIER_5" },
		{ PVIAPProducts.ProductType.FirstTimeOffer, "ADJUST_TOKEN_FIRST_TIME_OFFER" },
		{ PVIAPProducts.ProductType.RemoveAds, "ADJUST_TOKEN_REMOVE_ADS" }
    };
    
    //Used to track progression advances in OnPlayerUpdated
    int? currentProgression = null;

    private void OnEnable()
    {
        Notifications.Instance.Register("PlayerDataUpdated", OnPlayerUpdated);
        Notifications.Instance.Register("SignupWizardClosed", SignUpClosed);
		Notifications.Instance.Register("purchaseSuccess", OnPurchaseSuccess);
	}

    private void OnDisable()
    {
        Notifications.Instance.Unregister("PlayerDataUpdated", OnPlayerUpdated);
        Notifications.Instance.Unregister("SignupWizardClosed", SignUpClosed);
		Notifications.Instance.Unregister("purchaseSuccess", OnPurchaseSuccess);
	}

    private void OnPlayerUpdated(object payload)
    {
        if (payload is Player player)
        {
            int newProgression = player.progress;

            // The first update only sets the baseline, so loading existing progress sends nothing.
            // From 9 to 10, the milestone for 10 is tried. A jump from 9 to 12 tries only 12.
            if (currentProgression != null && newProgression > currentProgression)
            {
                OnProgressionAdvanced(newProgression);
            }

            currentProgression = newProgression;
        }
    }
	private void OnPurchaseSuccess(object payload)
	{
		// The direct cast throws if the payload is not a PurchaseEventArgs.
		PurchaseEventArgs pur = (PurchaseEventArgs)payload;
		string productid = pur.purchasedProduct.definition.id;
		string transactionId= pur.purchasedProduct.transactionID;

		// localizedPrice is a decimal; it is converted to double for setRevenue.
		double localPrice = (double)pur.purchasedProduct.metadata.localizedPrice;
		string isoCurrency = pur.purchasedProduct.metadata.isoCurrencyCode;

		var productType = PVIAPProducts.TypeFromId(productid);

		if(BackendAdapter.Instance.GetPlayer().boughtIapFirstTime==false)
		{
			SendAdjustEvent(tokens[AdjustEvents.IAPFistTime]);
			// Event used in categorising AP ad campaigns
			// see also: https://docs.unity.cn/520/Documentation/Manual/UnityAcquisitionIntegration.html
			Notifications.Instance.DispatchGameEvent(new FirstTimeIAPBoughtEvent());
		}

		if(productType==PVIAPProducts.ProductType.RemoveAds)
		{
			// Event used in categorising AP ad campaigns
			// see also: https://docs.unity.cn/520/Documentation/Manual/UnityAcquisitionIntegration.html
			Notifications.Instance.DispatchGameEvent(new NoAdsBoughtEvent());
		}

		// The count, revenue and product events are sent for every purchase, first or not.
		SendAdjustEvent(tokens[AdjustEvents.IAPCount]);
		SendAdjustEvent(tokens[AdjustEvents.IAPRevenue], localPrice, isoCurrency, transactionId);
		SendAdjustEvent(iapTokens[productType]);
	}
    private void OnProgressionAdvanced(int progression)
    {
        try
        {
            // finding base token  
            string baseToken = AdjustEvents.CompleteLevel_10.ToString(); // CompleteLevel_10
            // "CompleteLevel_10" has its underscore at index 13, leaving "CompleteLevel". Progress
            // 30 then builds "CompleteLevel_30", which parses. Progress 31 makes Enum.Parse throw
            // ArgumentException, which the empty catch swallows, so levels without a milestone
            // send nothing.
            baseToken = baseToken.Substring(0, baseToken.IndexOf('_')); // CompleteLevel
            //  Concat 
            string enumName = baseToken + "_" + progression.ToString(); // CompleteLevel_PROGRESSION
            AdjustEvents adjustEvent = (AdjustEvents)Enum.Parse(typeof(AdjustEvents), enumName);
            SendAdjustEvent(tokens[adjustEvent]);
        }
        catch { }
    }


    private void SignUpClosed(object payload)
    {
        
            // Other payload types and other AuthenticationMethod values send nothing.
            if (payload is AuthenticationMethod)
            {
		if((AuthenticationMethod)payload == AuthenticationMethod.NewUser)
                {
                    SendAdjustEvent(tokens[AdjustEvents.CreateNewUser]);

                }
                else if((AuthenticationMethod)payload == AuthenticationMethod.ExistingUser)
                {
                    SendAdjustEvent(tokens[AdjustEvents.Loggedin]);
                }
            }
        
    }
    private void SendAdjustEvent(string token)
    {
        AdjustEvent adjustEvent = new AdjustEvent(token);
        Adjust.trackEvent(adjustEvent);
    }

    private void SendAdjustEvent(string token, double revenue, string currencyIsoCode, string transactionId)
    {
        AdjustEvent adjustEvent = new AdjustEvent(token);
        // The revenue amount is in the purchase's local currency, not converted.
        adjustEvent.setRevenue(revenue, currencyIsoCode);
        adjustEvent.setTransactionId(transactionId);
        Adjust.trackEvent(adjustEvent);
    }

}
