/*
 * Immutable value pairing a provider Guid with a byte trace level and a 64-bit class flags value,
 * all set by the constructor.
 */
using System;

namespace Telemetry.Tracing
{
    public struct AotProvider
    {
        public readonly Guid guid;
        public readonly byte traceLevel;
        public readonly ulong classFlags;
        public AotProvider(Guid guid, byte traceLevel, ulong classFlags)
        {
            this.guid = guid;
            this.traceLevel = traceLevel;
            this.classFlags = classFlags;
        }
    }
}
