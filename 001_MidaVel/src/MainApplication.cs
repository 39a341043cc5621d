/*
 * Holds app-wide startup state. Awake publishes the instance, sets the frame rate and records
 * whether this is the first boot. Start waits for the "BackendInitialized" notification, then
 * marks the app loaded, dispatches "all controllers loaded" and runs the queued callbacks once.
 * OnApplicationLoaded runs an action at once after loading, or queues it until then.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using MidaVel.Plugin.Backend;

public class MainApplication : MonoBehaviour
{
  public static MainApplication App { get; private set; }
  public bool IS_FIRST_TIME_LOAD { get; private set; }
  public static bool IsEditor {
    get {
      return Application.platform == RuntimePlatform.WindowsEditor ||
              Application.platform == RuntimePlatform.OSXEditor ||
              Application.platform == RuntimePlatform.LinuxEditor;
    }
  }

  public const int FRAME_RATE = 60;
  private static readonly HashSet<Action> listeners = new HashSet<Action>();
  private static bool loaded = false;

  private void Awake()
  {
    App = this;
    DontDestroyOnLoad(this);
    Application.targetFrameRate = FRAME_RATE;
    // The stored value defaults to 1 when it is absent, so the first run reads true and stores 2,
    // and every later run reads false.
    this.IS_FIRST_TIME_LOAD = PVStorage.GetInt("FIRST_TIME_BOOT", 1) == 1;
    if (this.IS_FIRST_TIME_LOAD) {
      PVStorage.SetInt("FIRST_TIME_BOOT", 2);
    }
  }

  private IEnumerator Start()
  {

    bool backendInitialized = false;
    Notifications.Instance.Register("BackendInitialized", (object payload) => {
      backendInitialized = true;
    });

    while (!backendInitialized) {
      yield return 0;
    }

    // Add any backend instances here that have an Init function to wait till done
    List<object> controllers = new List<object>();

    // While the list is empty, Any is false and no wait happens. Each null entry would hold
    // startup here until it is set.
    while (controllers.Any(o => o == null)) {
      yield return null;
    }

    loaded = true;
    Notifications.Instance.Dispatch("all controllers loaded", null);

    // when everything is loaded, tell the party
    HashSet<Action> tmpListeners = new HashSet<Action>(listeners);
    listeners.Clear();
    foreach (var a in tmpListeners) {
      a();
    }
  }

  public static void OnApplicationLoaded(Action action)
  {
    if (loaded) {
      action();
      return;
    }
    listeners.Add(action);
  }
}
