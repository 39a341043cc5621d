/*
 * Lists the ways a user can authenticate or abort signing in.
 */
namespace MidaVel.Interface
{
    public enum AuthenticationMethod
    {
        NewUser,
        ExistingUser,
        LoginAtStart,
        LoginAborted
    }
}
