using System.Runtime.CompilerServices;

// The AOT process (001_AotListener) names, prunes and lists its trace files through AotTraceCache.
[assembly: InternalsVisibleTo("AotListener")]
