/*
 * Counts a TextMeshPro number up from a start value to an end value over several frames, and the
 * count speeds up as it goes. A particle system plays during the count. When the count reaches the
 * end, the Animator's Bounce trigger fires, the particles stop and an optional callback runs. Both
 * count coroutines read speed as their starting rate and accel as the rate's increase per second,
 * so PlayAnimationFixedTime sets both before it starts a count. An optional sound plays each time
 * the count passes another interval, and its pitch rises a little every time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator), typeof(TextMeshProUGUI))]
public class TextAnimation : MonoBehaviour
{
	/// <summary>
	/// Plays only while a count runs; it is stopped on enable and again when a count finishes.
	/// </summary>
	[SerializeField]
	private ParticleSystem particleSys;

	/// <summary>
	/// Starting count rate in units per second; accel is added to this rate for every second the
	/// count runs.
	/// </summary>
	public float speed = 50f;

	public float accel = 100f;

	private IEnumerator animationRoutine;

	private Animator anim;

	private TextMeshProUGUI text;

	private Animator Anim
	{
		get
		{
			if (anim == null)
			{
				anim = GetComponent<Animator>();
			}
			return anim;
		}
	}

	private TextMeshProUGUI Txt
	{
		get
		{
			if (text == null)
			{
				text = GetComponent<TextMeshProUGUI>();
			}
			return text;
		}
	}

	/// <summary>
	/// Makes sure the particles start out stopped each time the object is enabled.
	/// </summary>
	private void OnEnable()
	{
		if (particleSys != null)
		{
			particleSys.Stop();
		}
	}

	/// <summary>
	/// Writes the value at once, with no group separators and no count-up.
	/// </summary>
	public void Set(int vouchers)
	{
		Txt.text = vouchers.ToString();
	}

	public void PlayAnimationFixedTime(float time, TextMeshProUGUI textToFormat, int endValue, int startValue = 0, string sound = null, int soundInterval = 1000, float pitchIncrease = 0.001f, Action callback = null, bool bounceOnDone = true)
	{
		// For example, endValue 1000 over a time of 2 gives speed 500 and accel 250; the rate
		// comes from endValue alone, not from endValue minus startValue.
		speed = (float)endValue / time;
		accel = speed / 2f;
		PlayAnimation(textToFormat, endValue, startValue, sound, soundInterval, pitchIncrease, callback, bounceOnDone);
	}

	public void PlayAnimation(int vouchers, int fromValue = 0)
	{
		// Coroutines can't start on an inactive object, so the call does nothing then.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		base.StartCoroutine(_CountUp(fromValue, vouchers));
	}

	public void PlayAnimation(TextMeshProUGUI textToFormat, int endValue, int startValue = 0, string sound = null, int soundInterval = 1000, float pitchIncrease = 0.001f, Action callback = null, bool bounceOnDone = true)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		// Nothing to count, so endValue is shown at once and the callback runs right away.
		if (endValue <= startValue)
		{
			// Danish culture groups thousands with periods, so 12345 shows as "12.345".
			System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("da-DK");
			textToFormat.text = endValue.ToString("N0", provider);
			if (callback != null)
			{
				callback();
			}
		}
		else
		{
			base.StartCoroutine(CountUpTextFormat(textToFormat, endValue, startValue, soundInterval, sound, pitchIncrease, callback, bounceOnDone));
		}
	}

	private IEnumerator _CountUp(int startCount, int endCount)
	{
		float countSpeed = speed;
		float rest = 0f;
		int currCount = startCount;
		if (particleSys != null)
		{
			particleSys.Play();
		}
		while (currCount < endCount)
		{
			// Fractional progress builds up in rest, and rest must exceed 1 before the count moves
			// by whole units. At speed 50 and 60 fps, rest grows by about 0.83 per frame, so the
			// first step of 1 comes on the second frame.
			rest += countSpeed * Time.deltaTime;
			if (rest > 1f)
			{
				int step = Mathf.FloorToInt(rest);
				rest -= step;
				currCount += step;
			}
			// Clamps the last step so the shown value never passes endCount.
			if (currCount > endCount)
			{
				currCount = endCount;
			}
			// The rate grows every frame, so long counts speed up.
			countSpeed += accel * Time.deltaTime;
			// Uses the current culture's group separator, unlike CountUpTextFormat.
			Txt.text = string.Format("{0:n0}", currCount);
			yield return null;
		}
		// Bounce fires only when the loop reaches endCount; a coroutine that stops early skips it.
		Anim.SetTrigger("Bounce");
		if (particleSys != null)
		{
			particleSys.Stop();
		}
	}

	private IEnumerator CountUpTextFormat(TextMeshProUGUI textToFormat, int endValue, int startValue, int soundInterval, string sound = null, float pitchIncrease = 0.005f, Action callback = null, bool bounceOnDone = true)
	{
		float countSpeed = speed;
		int currCount = startValue;
		float rest = 0f;
		// lastCount starts at 0 whatever startValue is, so with startValue 5000 and soundInterval
		// 1000 the first sound plays on the first frame.
		int lastCount = 0;
		float pitch = 1f;
		if (particleSys != null)
		{
			particleSys.Play();
		}
		while (currCount < endValue)
		{
			// For example, with an interval of 1000 the sound plays again once the count passes
			// lastCount + 1000, and the pitch rises by pitchIncrease each time.
			if (currCount > lastCount + soundInterval && sound != null)
			{
				SoundManager.Instance.PlaySound(sound, pitch: pitch);
				pitch += pitchIncrease;
				lastCount = currCount;
			}
			rest += countSpeed * Time.deltaTime;
			if (rest > 1f)
			{
				int step = Mathf.FloorToInt(rest);
				rest -= step;
				currCount += step;
			}
			if (currCount > endValue)
			{
				currCount = endValue;
			}
			countSpeed += accel * Time.deltaTime;
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("da-DK");
			textToFormat.text = currCount.ToString("N0", culture);
			yield return new WaitForEndOfFrame();
		}
		if (bounceOnDone)
		{
			Anim.SetTrigger("Bounce");
		}
		if (callback != null)
		{
			callback();
		}
		if (particleSys != null)
		{
			particleSys.Stop();
		}
	}
}
