/*
 * Reward asset made from the editor's asset menu; ApplyReward dispatches a CoinRewardEvent that
 * carries its configured coins value.
 */
using UnityEngine;

namespace MidaVel.GameTemplate.Rewards
{
  [CreateAssetMenu(menuName = "CoinReward", fileName = "CoinReward")]
  public class CoinReward : Reward
  {    
    public int coins;

    public override void ApplyReward()
    {
      MidaVel.Plugin.Backend.Notifications.Instance.DispatchGameEvent(
        new CoinRewardEvent()
        {
          coins = coins
        });
    }
  }
}
