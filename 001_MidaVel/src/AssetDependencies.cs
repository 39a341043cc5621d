using UnityEngine;

/// <summary>
/// Placed in a scene whose assets must be ready before LoadManager shows it; ready once the scene's
/// objects have started.
/// </summary>
public class AssetDependencies : MonoBehaviour
{
    private bool started;

    private void Start()
    {
        started = true;
    }

    public bool IsReady()
    {
        return started;
    }
}
