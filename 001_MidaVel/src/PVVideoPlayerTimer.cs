/*
 * Shows a countdown for the playing video as a radial fill and a seconds label, and the video
 * player updates both every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVVideoPlayerTimer : MonoBehaviour
{
	[SerializeField]
	private Text timerText;

	[SerializeField]
	private Image timerImage;

	public void UpdateTime(float totalTime, float timeLeft)
	{
		// For example, 20 seconds left of 30 fills 0.67 of the image and shows "20"; the format
		// rounds to whole seconds.
		float percent = timeLeft / totalTime;
		percent = Mathf.Clamp01(percent);
		timerImage.fillAmount = percent;
		timerText.text = timeLeft.ToString("0.");
	}

	public void ShowTimer()
	{
		timerText.gameObject.SetActive(value: true);
		timerImage.gameObject.SetActive(value: true);
	}

	public void HideTimer()
	{
		timerText.gameObject.SetActive(value: false);
		timerImage.gameObject.SetActive(value: false);
	}
}
