/*
 * Asset base whose subclasses each define how their reward gets applied.
 */
using UnityEngine;
namespace MidaVel.GameTemplate.Rewards
{
    public abstract class Reward : ScriptableObject
    {
        public abstract void ApplyReward();
    }
}
