/*
 * Request kinds with explicit values: None is -1, RequestLife 0, SendLife 1, RequestUnlock 10 and
 * SendUnlock 11.
 */
using System;
[Serializable]
public enum AppRequestType
{
    None = -1,
    RequestLife,
    SendLife,
    RequestUnlock = 10,
    SendUnlock,
}
