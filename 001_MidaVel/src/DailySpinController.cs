/*
 * Turns a wheel when "Daily Spin Button Clicked" arrives. A random torque and delay are drawn, and
 * a coroutine spins at constant speed for the delay, then slows by friction until the torque
 * reaches zero, playing a click for each wedge's worth of turn. The final z angle, shifted by
 * rewardsOffset, is matched against the rewards' cumulative degrees, and the first wedge reached
 * is applied.
 */
using System.Collections;
using System.Collections.Generic;
using MidaVel.Plugin.Backend;
using UnityEngine;
using PVBackendLogic.Events;

public class DailySpinController : MonoBehaviour
{
    [SerializeField] private Transform spinner;
    [Range(-1000, 1000)]
    [SerializeField] private float minTorque;
    [Range(-1000, 1000)]
    [SerializeField] private float maxTorque;
    [Range(0, 10)]
    [SerializeField] private float minDelay;
    [Range(0, 10)]
    [SerializeField] private float maxDelay;
    [Range(1, 360)]
    [SerializeField] private float friction;

    public List<SpinReward> rewards;
    public float rewardsOffset;

    private void OnEnable()
    {
        Notifications.Instance.Register("Daily Spin Button Clicked", Spin);
    }

    private void OnDisable()
    {
        Notifications.Instance.Unregister("Daily Spin Button Clicked", Spin);
    }

    private void Spin(object payload)
    {
        float torque = Random.Range(minTorque, maxTorque);
        float delay = Random.Range(minDelay, maxDelay);

        // The sign fixes the direction friction works against; a torque of zero gives sign 1 and
        // skips the slowing loop.
        StartCoroutine(Spin(torque, delay, (int)Mathf.Sign(torque)));
    }

    private void ActivateReward(float degrees)
    {
        degrees -= rewardsOffset;
        // Wraps into 0..360 even for negatives: angle 10 with offset 30 gives -20, then 340.
        degrees = (degrees % 360f + 360f) % 360f;

        float countedDegrees = 0;

        for (int i = 0; i < rewards.Count; i++)
        {
            countedDegrees += rewards[i].degrees;

            // Inclusive bound: with wedges 90, 90, 180, angle 90 picks the first and 100 the
            // second; angles beyond the total match none.
            if (degrees <= countedDegrees)
            {
                rewards[i].reward.ApplyReward();
                Notifications.Instance.Dispatch("Daily Spin Reward");
                Notifications.Instance.DispatchGameEvent(new DailySpinEvent());
                return;
            }
        }

        Debug.LogError("User wasn't rewarded anything, despite running the reward method (from DailySpinController.cs). Counted degrees: " + countedDegrees + " degrees: " + degrees);
    }

    private IEnumerator Spin(float torque, float delay, int direction)
    {
        float currentRewardDegrees = -rewardsOffset;
        // Click spacing uses equal wedges of 360 / Count, whatever each reward's degrees are.
        float rewardDegrees = 360f / rewards.Count;
        
        while (delay > 0)
        {
            yield return null;
            delay -= Time.deltaTime;
            currentRewardDegrees += Mathf.Abs(torque * Time.deltaTime);
            spinner.Rotate(new Vector3(0, 0, torque * Time.deltaTime));

            if (currentRewardDegrees > rewardDegrees)
            {
                // Keeping the remainder carries extra turn into the next wedge; at most one click
                // plays per frame.
                currentRewardDegrees %= rewardDegrees;
                SoundManager.Instance.PlaySound("CoinPling", 0.7f);
            }
        }

        while (torque * direction > 0)
        {
            yield return null;
            // Multiplying by direction makes friction shrink the magnitude for either sign: a
            // torque of -500 rises toward zero.
            torque -= friction * Time.deltaTime * direction;
            currentRewardDegrees += Mathf.Abs(torque * Time.deltaTime);
            spinner.Rotate(new Vector3(0, 0, torque * Time.deltaTime));

            if (currentRewardDegrees > rewardDegrees)
            {
                currentRewardDegrees %= rewardDegrees;
                SoundManager.Instance.PlaySound("CoinPling", 0.7f);
            }
        }

        Debug.Log($"Spinner rotation: {spinner.rotation.eulerAngles.z}, modulus: {spinner.rotation.eulerAngles.z % 360f}");

        ActivateReward(Mathf.Abs(spinner.rotation.eulerAngles.z % 360f));
    }
}
