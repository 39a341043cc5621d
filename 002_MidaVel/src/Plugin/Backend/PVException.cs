using System;

namespace MidaVel.Plugin.Backend
{
  /// <summary>
  /// MidaVel exception
  /// </summary>
  public class PVException : Exception
  {
    /// <summary>
    /// ctor
    /// </summary>
    public PVException() : base()
    {
      /* no op */
    }

    /// <summary>
    /// ctor with message
    /// </summary>
    /// <param name="message"> error message. </param>
    public PVException(string message) : base(message)
    {
      /* no op */
    }

    /// <summary>
    /// ctor with message and exception
    /// </summary>
    /// <param name="message"> error message. </param>
    /// <param name="inner"> inner exception. </param>
    public PVException(string message, Exception inner) : base(message, inner)
    {
      /* no op */
    }
  }
}
