/*
 * Chooses mouse or finger input, with Mouse as the default.
 */
namespace MidaVel.GameTemplate.Interaction
{
    public enum InputType
    {
        Mouse,
        Fingers
    }
}
