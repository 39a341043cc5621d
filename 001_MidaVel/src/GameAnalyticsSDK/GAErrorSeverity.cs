/*
 * Error severity levels numbered 0 to 5, from Undefined to Critical; a higher number means more
 * severe.
 */
namespace GameAnalyticsSDK
{      
    public enum GAErrorSeverity 
    { 
        Undefined = 0, 
        Debug = 1, 
        Info = 2, 
        Warning = 3, 
        Error = 4, 
        Critical = 5 
    }
}
