/*
 * Enums for ad outcomes (impression, failure, click, early close) and for where an ad appears.
 */
namespace PVAdService
{
    public enum AdAction
    {
        Impression,
        Failed,
        Clicked,
        ClosedEarly
    }


    public enum AdLocation
    {
        NONE,
        GameEndedScreen,
    }
}
