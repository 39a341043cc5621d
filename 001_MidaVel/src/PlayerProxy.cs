/*
 * Stores a player getter. Each new instance becomes the static Instance, and GetPlayer casts the
 * getter's result to T.
 */
using System;
using PVBackendLogic;

public class PlayerProxy
{
  private Func<CommonPlayer> getPlayer;

  public PlayerProxy(Func<CommonPlayer> getPlayer)
  {
    Instance = this;
    this.getPlayer = getPlayer;
  }

  public static PlayerProxy Instance { get; private set; }

  public T GetPlayer<T>() where T : CommonPlayer
  {
    return (T)this.getPlayer();
  }
}
