/*
 * Enums for resource flow, progression status and gender. Each starts with Undefined, so an unset
 * value reads as Undefined.
 */
namespace GameAnalyticsSDK
{   
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
    public enum GAGender
    {
        Undefined,
        male,
        female
    }
}
