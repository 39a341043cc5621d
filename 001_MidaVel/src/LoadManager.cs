/*
 * Loads a scene through an intermediate loading scene. GetScene starts a coroutine that replaces
 * the open scenes with the loading scene, then loads the target scene additively. It waits for
 * that load, for an optional minimum time and for any AssetDependencies to report ready. Then it
 * makes the target scene active, unloads the loading scene and invokes the callback. The component
 * sits on a lazily found or created singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadManager : MonoBehaviour
{
  private static LoadManager _instance;

  /// <summary>
  /// Looks first for a LoadManager already in the loaded scenes and creates a "Load Manager"
  /// GameObject only if none exists, so callers never get null.
  /// </summary>
  public static LoadManager Instance {
    get {
      if (_instance == null) {
        _instance = FindObjectOfType<LoadManager>();
      }

      if (_instance == null) {
        _instance = new GameObject("Load Manager").AddComponent<LoadManager>();
      }

      return _instance;
    }
  }

  public class SceneNames
  {
    public const string LOADING = "LoadScreen";
    public const string GAME = "Game";
    public const string PRELOAD = "Preload";
    public const string MENU = "Menu";
    public const string SPLASH = "Splash";
    public const string GAMEOVER = "GameOver";
    public const string INTROVIDEO = "Introvideo";
    public const string PYRAMID = "Pyramid";
    public const string DEPENDENCY = "Dependencies";

  }
  private void Start()
  {
    DontDestroyOnLoad(this.gameObject);
  }

  public void GetScene(string sceneName, System.Action OnLoaded, float minLoadTime= 0f)
  {
    StartCoroutine(LoadScene(sceneName,OnLoaded, minLoadTime));
  }

  private IEnumerator LoadScene(string sceneName, System.Action OnSceneLoaded, float minLoadTime)
  {
    float timeStamp = Time.time;
    AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(LoadManager.SceneNames.LOADING);
    yield return new WaitUntil(() => asyncLoad.isDone);

    Debug.Log("Loading scene loaded in " + (Time.time - timeStamp));
    AsyncOperation asyncScene = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
    // minLoadTime counts from timeStamp, which is taken before the loading scene was requested.
    // For example, with minLoadTime 2 and both loads finishing after 0.5s, the wait lasts until
    // about 2s after GetScene.
    yield return new WaitUntil(() => asyncScene.isDone && Time.time > timeStamp + minLoadTime);
    // Only the first AssetDependencies found is waited on. When none exists, the scene is shown as
    // soon as the timing condition is met.
    AssetDependencies dependencies = FindObjectOfType<AssetDependencies>();
    if (dependencies != null) {
      yield return new WaitUntil(() => dependencies.IsReady());
    }
    // Making the target scene active means new GameObjects are created in it rather than in the
    // loading scene.
    SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
    AsyncOperation asyncLoading = SceneManager.UnloadSceneAsync(LoadManager.SceneNames.LOADING);
    while (!asyncLoading.isDone) {
      yield return new WaitForEndOfFrame();
    }

    // The callback runs one frame end after the loading scene has fully unloaded, so it sees only
    // the target scene.
    if (OnSceneLoaded != null) {
      yield return new WaitForEndOfFrame();
      OnSceneLoaded.Invoke();
    }
  }

  public string GetCurrentScene()
  {
    return SceneManager.GetActiveScene().name;
  }
}
