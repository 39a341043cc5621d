/*
 * Maps notification names to arrays of conditional events and, in Awake, registers one listener
 * per event with Notifications. Each dispatch of a named notification runs every listener's
 * Condition on the payload and calls its Action only when the Condition returns true. Both
 * built-in entries listen for "Load Level" and test exact player progress. Since progress cannot
 * be both 1 and 25, one dispatch opens at most one of the two popups.
 */
using MidaVel.Plugin.Backend;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach this to a single gameobject in your scene, This is the only way to set up
/// events on specific conditions, so alle all conditional events are handled here!
/// 
/// You can easily set it up with the object in the unity editor, but you could also implement another script that
/// registers runtime events on these events.
/// </summary> 
public class ConditionalEvents : MonoBehaviour
{
    //Notifications events that the player will listen for.
    //NotificationListener is the name of the event we listen for!.
    //For every event, theres an action that takes an object as parameter 
    //You can implement the logic for the event of the Action and does so when the condition has been met!.
    Dictionary<string, ConditionalEvent[]> Events = new Dictionary<string, ConditionalEvent[]>()
    {
        {
            "Load Level",new ConditionalEvent[]
            {
                new ConditionalEvent
                {
                    // The payload o is ignored and only current progress decides the result; when
                    // there is no player this returns false and nothing opens.
                    Condition = (o) =>
                    {
                        Player player = BackendAdapter.Instance.GetPlayer();
                        if (player != null)
                        {
                            if (player.progress == 1){ return true;}
                        }                        
                        return false;
                    },
                    Action = () =>
                    {
                       // Opens only on a level load at progress exactly 1, so loads at any other
                       // progress never show this prompt.
                       PopupUtility.OpenPopup(PopupNames.PushNotificationsPromptPopup);
                    }
                },
                new ConditionalEvent
                {
                    Condition = (o) =>
                    {
                        Player player = BackendAdapter.Instance.GetPlayer();
                        if (player != null)
                        {
                            if (player.progress == 25){ return true;}
                        }                        
                        return false;
                    },                    
                    Action = () =>
                    {
                       // Progress exactly 25 opens the review popup; 24 or 26 leave it closed.
                       PopupUtility.OpenPopup(PopupNames.ReviewPopup);
                    }
                }
            }
        },
    };

    /// <summary>
    /// Listeners are registered in Awake, so this component must be active before the first "Load
    /// Level" dispatch it should react to.
    /// </summary>
    private void  Awake()
    {        
        foreach (string notificationAction in Events.Keys)
        {            
            ConditionalEvent[] condEvents = Events[notificationAction];
            
            for (int i = 0; i < condEvents.Length; i++)
            {
                // Copying the element into a loop-local variable gives each lambda its own event.
                // If the lambda captured i instead, every listener would read i after the loop
                // finished, which is one past the end of the array.
                ConditionalEvent evt = condEvents[i];                

                // Register me for changes
                Notifications.Instance.Register(notificationAction, (o) =>
                {
                    // Condition and Action are called without null checks, so every entry in
                    // Events must set both.
                    if (evt.Condition(o))
                    {
                        evt.Action();
                    }
                });
            }
        }
    }    
}

/// <summary>
/// Pairs a predicate on a notification payload with the action to run when that predicate passes.
/// </summary>
[Serializable]
public class ConditionalEvent
{   
    public string NotificationListener;
    /// <summary>
    /// We have an Action that takes an object as parameter and return a
    /// true/false statement so tell whether the condition has been met.
    /// 
    /// Example game events can be On Win Game, On Test etc.
    /// 
    /// NotificationListener is the name of the event we listen for!.
    /// 
    /// The Action takes an object as parameter. For the game events on Win Game should
    /// the object be the current played level index!.
    /// 
    /// The Action returns true(the previous level is completed) or false,
    /// </summary>
    public Func<object, bool> Condition;
    public Func<object, bool> ReviewCondition;
    public Action Action;    
}
