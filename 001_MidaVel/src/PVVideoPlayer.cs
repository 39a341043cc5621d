/*
 * Plays either an inspector clip or a URL through a VideoPlayer, with the sound routed to this
 * object's AudioSource. While the video prepares, a loader shows; preparation has a five-second
 * real-time limit. Once prepared, the video plays into a RawImage sized to its aspect ratio, and a
 * countdown timer updates every frame. Every way playback can end goes through VideoEnded, which
 * stops the player and hides the image and timer. It then reports to the stored callback whether
 * the video played to its end.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(VideoPlayer))]
[RequireComponent(typeof(AudioSource))]
public class PVVideoPlayer : MonoBehaviour
{
	/// <summary>
	/// Gets true only when playback reached the end of the video; errors, timeouts, skips and stop
	/// clicks give false.
	/// </summary>
	public delegate void VideoEndedCallback(bool playedToEnd);

	[SerializeField]
	private PVVideoPlayerTimer videoTimer;

	[SerializeField]
	private PVVideoPlayerLoader videoLoader;

	[SerializeField]
	private RawImage renderTarget;

	[SerializeField]
	private VideoPlayer videoPlayer;

	[SerializeField]
	private VideoClip videoClip;

	[SerializeField]
	private bool skipOnClick;

	private VideoEndedCallback videoEndedCallback;

	/// <summary>
	/// The handlers are bound only while the component is enabled, so a disabled player reports no
	/// prepare, end or error.
	/// </summary>
	private void OnEnable()
	{
		videoPlayer.errorReceived += VideoPlayerErrorReceived;
		videoPlayer.prepareCompleted += VideoPlayerprepareCompleted;
		videoPlayer.loopPointReached += VideoPlayerloopPointReached;
	}

	private void OnDisable()
	{
		videoPlayer.errorReceived -= VideoPlayerErrorReceived;
		videoPlayer.prepareCompleted -= VideoPlayerprepareCompleted;
		videoPlayer.loopPointReached -= VideoPlayerloopPointReached;
	}

	/// <summary>
	/// Clip playback needs videoClip set in the inspector; without it this throws before the player
	/// is touched.
	/// </summary>
	public void Play(VideoEndedCallback callback)
	{
		if (videoClip == null)
		{
			throw new Exception("We need a video clip set to play with this method.");
		}
		videoPlayer.source = VideoSource.VideoClip;
		videoPlayer.clip = videoClip;
		// Replaces any earlier callback.
		videoEndedCallback = callback;
		PreparePlayer();
	}

	public void Play(string url, VideoEndedCallback callback)
	{
		videoPlayer.source = VideoSource.Url;
		videoPlayer.url = url;
		videoEndedCallback = callback;
		PreparePlayer();
	}

	private void PreparePlayer()
	{
		Debug.Log("Initialize play video");
		AudioSource audioSource = GetComponent<AudioSource>();
		// Audio routing is set before Prepare so the track plays through this object's
		// AudioSource.
		videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
		videoPlayer.EnableAudioTrack(0, enabled: true);
		videoPlayer.SetTargetAudioSource(0, audioSource);
		videoPlayer.Prepare();
		// An already prepared player starts at once. Otherwise preparation finishes later, and the
		// prepareCompleted handler starts playback.
		if (videoPlayer.isPrepared)
		{
			StartPlayBack();
		}
		else
		{
			StartCoroutine(WaitUntilVideoReady());
		}
	}

	private IEnumerator WaitUntilVideoReady()
	{
        Debug.Log("prepare video");
		// Keeps the image and timer hidden while the loader shows.
		renderTarget.gameObject.SetActive(value: false);
		if (videoLoader != null)
		{
			videoLoader.Loading();
		}
		if (videoTimer != null)
		{
			videoTimer.HideTimer();
		}
		// Uses real time, so the five-second limit holds even when the time scale is zero.
		float timeout = Time.realtimeSinceStartup + 5f;
		while (!videoPlayer.isPrepared && timeout > Time.realtimeSinceStartup)
		{
			yield return null;
		}
		// If the video isn't both prepared and playing after the wait, it ends as not watched.
		if (!videoPlayer.isPlaying || !videoPlayer.isPrepared)
		{
			Debug.LogWarning("Video ended TIMED OUT. Url: " + videoPlayer.url + " Clip: " + videoPlayer.clip);
			VideoEnded(videoWatchedToEnd: false);
		}
	}

	public void OnStopVideoClicked()
	{
		Debug.Log("video ended stop clicked");
		VideoEnded(videoWatchedToEnd: false);
	}

	private void StartPlayBack()
	{
        Debug.Log("video playback started");
		if (videoLoader != null)
		{
			videoLoader.Hide();
		}
		if (videoTimer != null)
		{
			videoTimer.ShowTimer();
		}
		// Playback starts before SetRenderTarget reads the video texture.
		videoPlayer.Play();
		SetRenderTarget();
		StartCoroutine(VideoPlayerPlaying());
	}

	private void SetRenderTarget()
	{
		renderTarget.texture = videoPlayer.texture;
		// For example, a 1920×1080 texture gives about 1.78; renderTarget must carry an
		// AspectRatioFitter.
		float aspectRatio = (float)videoPlayer.texture.width / (float)videoPlayer.texture.height;
		renderTarget.GetComponent<AspectRatioFitter>().aspectRatio = aspectRatio;
		renderTarget.gameObject.SetActive(value: true);
	}

	private IEnumerator VideoPlayerPlaying()
	{
		// The loop ends once VideoEnded stops the player.
		while (videoPlayer.isPlaying)
		{
			// When skipOnClick is set, any key or touch ends the video as not watched.
			if (skipOnClick && (Input.anyKey || Input.touchCount > 0))
			{
				VideoEnded(videoWatchedToEnd: false);
			}
			if (videoTimer != null)
			{
				videoTimer.UpdateTime(GetTotalTime(), GetTimeLeft());
			}
			yield return null;
		}
	}

	private float GetTimeLeft()
	{
		// For example, 900 frames at 30 fps, now on frame 300, leaves 20 seconds.
		return ((float)videoPlayer.frameCount - videoPlayer.frame) / videoPlayer.frameRate;
	}

	private float GetTotalTime()
	{
		return (float)videoPlayer.frameCount / videoPlayer.frameRate;
	}

	private void VideoPlayerprepareCompleted(VideoPlayer source)
	{
		Debug.Log("Video was prepared");
		StartPlayBack();
	}

	private void VideoPlayerloopPointReached(VideoPlayer source)
	{
		Debug.Log("Video ended, user watched to end");
		VideoEnded(videoWatchedToEnd: true);
	}

	private void VideoPlayerErrorReceived(VideoPlayer source, string message)
	{
		Debug.Log("Video ended, encountered an error. Message: " + message);
		VideoEnded(videoWatchedToEnd: false);
	}

	private void VideoEnded(bool videoWatchedToEnd)
	{
		// The callback is not cleared here. The wait for preparation stops too, so it cannot end
		// the video a second time.
		StopAllCoroutines();
		videoPlayer.Stop();
		renderTarget.gameObject.SetActive(value: false);
		if (videoTimer != null)
		{
			videoTimer.HideTimer();
		}
		if (videoEndedCallback != null)
		{
			videoEndedCallback.Invoke(videoWatchedToEnd);
		}
	}
}
