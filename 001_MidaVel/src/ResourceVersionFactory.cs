/*
 * The data model the game gives the backend: the player, the resources (game settings and prices)
 * and the game timers.
 */
using System.Collections.Generic;
using MidaVel.GameTemplate.Logic;
using PVBackendLogic;
using PVBackendLogic.Interfaces;

public class ResourceVersionFactory
{
    public ResourceVersion GetPlayerResourceVersion()
    {
        return new ResourceVersion("player", typeof(Player));
    }

    public IEnumerable<ResourceVersion> GetResourceVersions()
    {
        return new[]
        {
            new ResourceVersion("gameSettings", typeof(GameSettings)),
            new ResourceVersion("prices", typeof(Prices))
        };
    }

    /// <summary>
    /// The word game has no clock-driven rules; the daily spin and the invite reward compare
    /// timestamps when the player asks.
    /// </summary>
    public IEnumerable<IGameTimer> GetGameTimers()
    {
        return new IGameTimer[0];
    }
}
