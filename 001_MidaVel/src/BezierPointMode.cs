/// <summary>
/// Modes for a Bezier point: Free, Aligned or Mirrored, with Free as the default.
/// </summary>
public enum BezierPointMode
{
    Free,
    Aligned,
    Mirrored
}
