using UnityEngine;

/// <summary>
/// Have this script on the main camera.
/// Assign the transition shader material into any camera's post processing, or anything that renders images.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class Transition : MonoBehaviour
{
    [SerializeField]
    private Material shaderMat;

    /// <summary>
    /// The instance, get-only, that is assigned to the main camera
    /// </summary>
    public static Transition Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            instance = Camera.main.gameObject.AddComponent<Transition>();

            return instance;
        }

        private set => instance = value;
    }

    private static Transition instance;

    private void Awake()
    {
        instance = this;
        if (shaderMat == null) shaderMat = new Material(Shader.Find("Transitions/Transition"));
    }

    /// <summary>
    /// Destroys the instance attached to the current camera and attaches it to the main.
    /// </summary>
    public static void ResetOnMainCamera()
    {
        if (instance != null)
        {
            Destroy(instance);
        }

        instance = Camera.main.gameObject.AddComponent<Transition>();
    }

    /// <summary>
    /// Assigns the transition texture.
    /// </summary>
    /// <param name="transitionTexture">Transition texture to assign.</param>
    public void AssignTransition(Texture transitionTexture)
    {
        shaderMat.SetTexture("_TransitionTexture", transitionTexture);
    }

    /// <summary>
    /// Immediately shows the scene.
    /// </summary>
    public void ShowInstant()
    {
        shaderMat.SetFloat("_Transition", 1);
    }

    /// <summary>
    /// Immediately hides the scene.
    /// </summary>
    public void HideInstant()
    {
        shaderMat.SetFloat("_Transition", 0);
    }

    /// <summary>
    /// Transition from current screen into a new transition texture and back from it, invoking the callbacks in between.
    /// </summary>
    /// <param name="transitionTime">Amount of time in seconds between each call, execute time is double this parameter.</param>
    /// <param name="callbackOnFaded">Callback called in between transitions</param>
    /// <param name="callbackOnEnd">Callback called after transitioning back into the current scene</param>
    public void StartTransition(float transitionTime = 1, System.Action callbackOnFaded = null,
        System.Action callbackOnEnd = null)
    {
        StartCoroutine(DoFullTransition(transitionTime, callbackOnFaded, callbackOnEnd));
    }

    /// <summary>
    /// Transitions into a transition state. Remember to readjust this with a next StartTransition call!
    /// </summary>
    public void TransitionToBlack(float transitionTime = 1, System.Action callback = null)
    {
        Debug.Log(UnityEngine.Time.time + ": Transitioning to black");
        StartCoroutine(DoTransitionToBlack(transitionTime, callback));
    }

    public void TransitionToWhite(float transitionTime = 1, System.Action callback = null)
    {
        Debug.Log(UnityEngine.Time.time + ": Transitioning to white");
        StartCoroutine(DoTransitionToWhite(transitionTime, callback));
    }

    private void OnEnable()
    {
        shaderMat.SetFloat("_ScreenW", Screen.width);
        shaderMat.SetFloat("_ScreenH", Screen.height);
    }

    private System.Collections.IEnumerator DoFullTransition(float time, System.Action callbackOnFaded,
        System.Action callbackOnEnd)
    {
        var t = 0f;

        while (t < 1f)
        {
            yield return null;
            t = Mathf.Clamp01(t + Time.deltaTime / time);
            shaderMat.SetFloat("_Transition", 1 - t);
        }

        shaderMat.SetFloat("_Transition", 0);

        callbackOnFaded?.Invoke();

        yield return new WaitForSeconds(0.4f);

        while (t > 0f)
        {
            yield return null;
            t = Mathf.Clamp01(t - Time.deltaTime / time);
            shaderMat.SetFloat("_Transition", 1 - t);
        }

        shaderMat.SetFloat("_Transition", 1);

        callbackOnEnd?.Invoke();
    }

    private System.Collections.IEnumerator DoTransitionToWhite(float time, System.Action callback)
    {
        var t = 0f;
        while (t < 1f)
        {
            yield return null;
            t = Mathf.Clamp01(t + Time.deltaTime / time);
            shaderMat.SetFloat("_Transition", t);
        }

        shaderMat.SetFloat("_Transition", 1);

        callback?.Invoke();
    }

    private System.Collections.IEnumerator DoTransitionToBlack(float time, System.Action callback)
    {
        var t = 1f;
        while (t > 0f)
        {
            yield return null;
            t = Mathf.Clamp01(t - Time.deltaTime / time);
            shaderMat.SetFloat("_Transition", t);
        }

        shaderMat.SetFloat("_Transition", 0);

        callback?.Invoke();
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, shaderMat);
    }
}
