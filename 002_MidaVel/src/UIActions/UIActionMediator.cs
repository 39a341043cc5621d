/*
 * Tracks UI actions announced through named notifications in a singleton and clears them whenever
 * the active scene changes. Instance stays null until Initialize is called, and repeated calls
 * keep the first instance.
 */
using MidaVel.Plugin.Backend;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MidaVel.UIActions
{
    [System.Serializable]
    public struct UIAction
    {
        public string name;
        public object payload;
    }

    public class UIActionMediator
    {
        private UIActionMediator() 
        {
            // Payloads that are not a UIAction are ignored by both handlers.
            Notifications.Instance.Register("Add UI Action", AddUIAction);
            Notifications.Instance.Register("Remove UI Action", RemoveUIAction); 
            SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        }
        public static UIActionMediator Instance { get; private set; }

        List<UIAction> activeActions = new List<UIAction>();

        void RemoveUIAction(object payload)
        {
            if (payload is UIAction action)
            {
                // Removes the first entry equal by value, comparing name and payload with default
                // struct equality.
                activeActions.Remove(action);
            }
        }
        void AddUIAction(object payload)
        {
            if (payload is UIAction action)
            {
                activeActions.Add(action);
            }
        }
        void SceneManager_activeSceneChanged(Scene current, Scene next)
        {
            activeActions.Clear();
        }
        public static void Initialize()
        {
            if (Instance != null) return;
            Instance = new UIActionMediator();
        }
    }
}
