/*
 * Bit masks stored as 16-bit values; each member is a single bit, so members combine with bitwise
 * OR, e.g. StringOnly | TraceMessage gives 0x0C.
 */
using System;
using System.Diagnostics.Tracing;

namespace Telemetry.Tracing
{
    [Flags]
    public enum EventHeaderFlags : ushort
    {
        ExtendedInfo = 0x1,
        PrivateSession = 0x2,
        StringOnly = 0x4,
        TraceMessage = 0x8,
        NoCpuTime = 0x10,
        _32BitHeader = 0x20,
        _64BitHeader = 0x40,
        ClassicHeader = 0x100,
        ProcessorIndex = 0x200
    }

    [Flags]
    public enum EventPropertyFlags : ushort
    {
        Xml = 0x1,
        ForwardedXml = 0x2,
        LegacyEventLog = 0x4
    }
}
