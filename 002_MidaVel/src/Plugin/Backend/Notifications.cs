/*
 * Keeps one shared hub that stores handlers per event id and calls them in the order they were
 * registered. Handlers come in two kinds: payload-only callbacks and callbacks that take the id
 * and the payload. While a dispatch is running, a guard flag sends registrations, removals and
 * nested dispatches into queues instead of changing the handler lists. The outer Dispatch delivers
 * the queued events in order, then clears the flag and applies queued registrations before queued
 * removals. RegisterOneShot relies on this deferral so a callback can remove itself while it is
 * being called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PVBackendLogic;

namespace MidaVel.Plugin.Backend
{
    public class Notifications
    {
        /// <summary>
        /// Created on first access and reused afterwards; the private constructor makes this the
        /// only way to get an instance.
        /// </summary>
        public static Notifications Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Notifications();
                }
                return _instance;
            }
        }

        private Notifications()
        {

        }

        /// <summary>
        /// True only inside the outermost Dispatch; Register, Unregister and nested Dispatch check
        /// it to decide whether to act now or queue.
        /// </summary>
        private bool _isDispatching = false;

        /// <summary>
        /// Values are typed as object so both callback kinds share one list per event id; a key is
        /// added on first registration and never removed, even when its list becomes empty.
        /// </summary>
        private Dictionary<string, List<object>> _eventHandlers = new Dictionary<string, List<object>>();

        /// <summary>
        /// Holds events sent from inside a handler; they are delivered after the current event,
        /// first in first out.
        /// </summary>
        private Queue<KeyValuePair<string, object>> _dispatchQueue = new Queue<KeyValuePair<string, object>>();
        /// <summary>
        /// Changes wait here until dispatch ends, because altering a list while DoDispatch iterates
        /// it with foreach would throw.
        /// </summary>
        private Queue<KeyValuePair<string, object>> _unregisterQueue = new Queue<KeyValuePair<string, object>>();
        private Queue<KeyValuePair<string, object>> _registerQueue = new Queue<KeyValuePair<string, object>>();


        public void Register(string eventId, NotificationCallback handler)
        {
            if (_isDispatching)
            {
                _registerQueue.Enqueue(new KeyValuePair<string, object>(eventId, handler));
            }
            else
            {
                if (!_eventHandlers.ContainsKey(eventId))
                {
                    _eventHandlers[eventId] = new List<object>();
                }

                // Delegate equality decides, so the same handler registered twice for one id is
                // kept once.
                if (!_eventHandlers[eventId].Contains(handler))
                {
                    _eventHandlers[eventId].Add(handler);
                 }
            }
        }

        public void Register(string eventId, NamedNotificationCallback handler)
        {
            if (_isDispatching)
            {
                _registerQueue.Enqueue(new KeyValuePair<string, object>(eventId, handler));
            }
            else
            {
                if (!_eventHandlers.ContainsKey(eventId))
                {
                    _eventHandlers[eventId] = new List<object>();
                }

                // Unlike the payload-only overload, there is no duplicate check, so registering
                // the same handler twice makes it run twice per dispatch.
                _eventHandlers[eventId].Add(handler);
            }
        }

        public void Unregister(string eventId, NotificationCallback handler)
        {
            if (_isDispatching)
            {
                _unregisterQueue.Enqueue(new KeyValuePair<string, object>(eventId, handler));
            }
            else
            {
                if (_eventHandlers.ContainsKey(eventId))
                {
                    // List.Remove drops only the first equal entry, so a handler added twice stays
                    // registered once.
                    bool removeSuccessful = _eventHandlers[eventId].Remove(handler);
                    if (!removeSuccessful)
                        PVLog.Log("The callback we are trying to unregister did not exist: " + eventId);
                }
                else
                {
                    PVLog.Log("There were no callbacks with event ID " + eventId);
                }
            }
        }

        public void Unregister(string eventId, NamedNotificationCallback handler)
        {
            if (_isDispatching)
            {
                _unregisterQueue.Enqueue(new KeyValuePair<string, object>(eventId, handler));
            }
            else
            {
                if (_eventHandlers.ContainsKey(eventId))
                {
                    bool removeSuccessful = _eventHandlers[eventId].Remove(handler);
                    if (!removeSuccessful)
                        PVLog.Log("The callback we are trying to unregister did not exist: " + eventId);
                }
                else
                {
                    PVLog.Log("There were no callbacks with event ID " + eventId);
                }
            }
        }
 


        /// <summary>
        /// Combines the callback and a self-removing lambda into one multicast delegate and
        /// registers that combined instance, so the later Unregister matches it by delegate
        /// equality.
        /// </summary>
        public static void RegisterOneShot(string notificationId, NotificationCallback callback)
        {
            NotificationCallback wrapper = callback;
            // The lambda reads the captured variable when it runs, and by then it holds the
            // combined delegate. It runs after the callback and only inside DoDispatch, so the
            // removal is queued and takes effect when the dispatch ends. If the callback throws,
            // the multicast call stops before this lambda, and the handler stays registered.
            wrapper += (object o) =>
            {
                Instance.Unregister(notificationId, wrapper);
            };
            Instance.Register(notificationId, wrapper);
        }

        private void ProcessUnregisterQueue()
        {
            if (!_isDispatching)
            {
                while (_unregisterQueue.Count > 0)
                {
                    var action = _unregisterQueue.Dequeue();
                    // Calling Unregister here removes the handler directly, because this runs only
                    // after the flag is cleared.
                    if (action.Value is NotificationCallback)
                    {
                        Unregister(action.Key, action.Value as NotificationCallback);
                    }
                    if (action.Value is NamedNotificationCallback)
                    {
                        Unregister(action.Key, action.Value as NamedNotificationCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Runs before ProcessUnregisterQueue, so a handler that is both added and removed during
        /// one dispatch ends up not registered.
        /// </summary>
        private void ProcessRegisterQueue()
        {
            if (!_isDispatching)
            {
                while (_registerQueue.Count > 0)
                {
                    var action = _registerQueue.Dequeue();
                    if (action.Value is NotificationCallback)
                    {
                        Register(action.Key, action.Value as NotificationCallback);
                    }
                    if (action.Value is NamedNotificationCallback)
                    {
                        Register(action.Key, action.Value as NamedNotificationCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Game events travel under the fixed id "SendGameEvent", so receivers subscribe to that
        /// id.
        /// </summary>
        public void DispatchGameEvent(PVBackendLogic.Interfaces.IGameEvent payload = null)
        {
            Dispatch("SendGameEvent", payload);
        }

        public void Dispatch(string eventId, object payload = null)
        {
            // The "TimerTick" id is left out of this log and out of the no-handler message below.
            if (eventId != "TimerTick")
                PVLog.Log("Notification dispatched: " + eventId, Color.cyan);

            // An id with no registered handlers is only logged, even during a dispatch, so it is
            // neither delivered nor queued.
            if (_eventHandlers.ContainsKey(eventId))
            {
                // A send from inside a handler is queued rather than run, so handlers see one
                // event at a time.
                if (_isDispatching)
                {
                    _dispatchQueue.Enqueue(new KeyValuePair<string, object>(eventId, payload));
                }
                else
                {
                    _isDispatching = true;
                    try
                    {
                        // Standard processing.
                        DoDispatch(eventId, payload);

                        // Cleanup dispatching for this frame.
                        while (_dispatchQueue.Count > 0)
                        {
                            // Handlers of a queued event may queue more events, and the loop runs
                            // until none remain. For example, if A's handler sends B and B's
                            // handler sends C, they are delivered A, B, C.
                            var item = _dispatchQueue.Dequeue();
                            DoDispatch(item.Key, item.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached only by failures outside a handler, since DoDispatch catches
                        // each handler's exception. Events still queued stay there and are
                        // delivered by the next outer Dispatch.
                        PVLog.LogError("An exception happened while dispatching events.\n" + ex.Message);
                    }
                    finally
                    {
                        // The flag is cleared before the queues are applied, so Register and
                        // Unregister act directly instead of queuing again.
                        _isDispatching = false;
                        ProcessRegisterQueue();
                        ProcessUnregisterQueue();
                    }
                }
            }
            else if (eventId != "TimerTick")
            {
                PVLog.Log("There were no event handlers for the event " + eventId, Color.yellow);
            }
           
        }

        private static Notifications _instance;

		/// <summary>
		/// Called only while the flag is set, so the handler list it iterates cannot change under
		/// it.
		/// </summary>
		private void DoDispatch(string eventId, object payload)
        {
            foreach (var callback in _eventHandlers[eventId])
            {
                try
                {
                    if (callback is NotificationCallback)
                    {
                        (callback as NotificationCallback)(payload);
                    }
                    // Each stored handler is one of the two delegate types, so at most one of
                    // these branches runs for it.
                    if (callback is NamedNotificationCallback)
                    {
                        (callback as NamedNotificationCallback)(eventId, payload);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the handler's exception with the payload and stack trace, then goes on,
                    // so one failing handler does not stop the rest.
                    PVLog.LogError("Exception when dispatching event " + eventId + "\n" + ex.Message +"\n"+ payload+"\n"+ ex.StackTrace);
                }

            }
        }
    }
}
