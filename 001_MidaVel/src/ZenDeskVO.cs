using System;

/// <summary>
/// Value object that holds a ticket class as a System.Type, so the class can be passed as data.
/// </summary>
public struct ZenDeskVO
{
    public Type ticketType;
}
