/*
 * Shows, hides and spins a loading indicator for the video player.
 */
using UnityEngine;

public class PVVideoPlayerLoader : MonoBehaviour
{
	[SerializeField]
	private Transform loadingObject;

	public void Loading()
	{
		loadingObject.gameObject.SetActive(value: true);
	}

	public void Hide()
	{
		loadingObject.gameObject.SetActive(value: false);
	}

	private void Update()
	{
		// Turns by 360 × Deg2Rad, about 6.28 degrees, each frame, so the spin speed follows the
		// frame rate.
		loadingObject.transform.Rotate(new Vector3(0f, 0f, 360f * Mathf.Deg2Rad));
	}
}
