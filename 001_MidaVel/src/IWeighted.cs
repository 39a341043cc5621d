/// <summary>
/// Exposes an integer Weight that can be both read and set.
/// </summary>
public interface IWeighted
{
    int Weight { get; set; }
}
