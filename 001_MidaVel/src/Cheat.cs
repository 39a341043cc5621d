/*
 * A developer cheat: the category it is listed under, the name shown for it, and what it does when
 * executed.
 */
public abstract class Cheat
{
    public abstract string Category { get; }
    public abstract string DisplayName { get; }

    public abstract void Execute();
}
