/*
 * Serializable data pairing a Reward with a float degrees value, default zero.
 */
using System;
using UnityEngine;
using MidaVel.GameTemplate.Rewards;

[Serializable]
public class SpinReward
{
    public MidaVel.GameTemplate.Rewards.Reward reward;
    public float degrees = 0f;
}
