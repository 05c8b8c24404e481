/*
 * Two parallel twelve-entry tables that share an index: for position i, Flags[i] is a category bit
 * from CdfProviderCategories and Levels[i] is a severity number. The static constructor fills both
 * arrays once, before either is first read. Positions 0 to 4 follow the TRACE_LEVEL names in the
 * comments. Positions 5 to 9 are filler entries, and positions 10 and 11 hold the performance and
 * entry/exit pairs.
 */
using System;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    internal static class CdfMappings
    {
        // WPP has different values, see https://msdn.microsoft.com/en-us/library/windows/desktop/aa363975.aspx
        public static readonly int[] Flags = new int[12];
        /// <summary>
        /// Must stay the same length as Flags so that one index selects a matching pair.
        /// </summary>
        public static readonly int[] Levels = new int[12];
        
        static CdfMappings()
        {
            // TRACE_LEVEL_NONE
            Flags[0] = CdfProviderCategories.Error;
            // Position 0 reuses the Error flag but pairs it with level 0. It is the one entry
            // among 0 to 4 whose level is not the matching severity constant.
            Levels[0] = 0;
            // TRACE_LEVEL_ERROR
            Flags[1] = CdfProviderCategories.Error;
            Levels[1] = CdfProviderSeverities.Error;
            // TRACE_LEVEL_WARNING
            Flags[2] = CdfProviderCategories.Warning;
            Levels[2] = CdfProviderSeverities.Warning;
            // TRACE_LEVEL_INFORMATION
            Flags[3] = CdfProviderCategories.Information;
            Levels[3] = CdfProviderSeverities.Information;
            // TRACE_LEVEL_VERBOSE
            Flags[4] = CdfProviderCategories.Verbose;
            Levels[4] = CdfProviderSeverities.Verbose;
            // Remaining custom categories
            Flags[5] = CdfProviderCategories.Information;
            // Positions 5 to 9 all use the Information flag and a literal level 9. That level is
            // above every CdfProviderSeverities constant, whose highest value is 8.
            Levels[5] = 9;
            Flags[6] = CdfProviderCategories.Information;
            Levels[6] = 9;
            Flags[7] = CdfProviderCategories.Information;
            Levels[7] = 9;
            Flags[8] = CdfProviderCategories.Information;
            Levels[8] = 9;
            Flags[9] = CdfProviderCategories.Information;
            Levels[9] = 9;
            // Custom level for RMC and Trace
            Flags[10] = CdfProviderCategories.Performance;
            Levels[10] = CdfProviderSeverities.Performance;
            Flags[11] = CdfProviderCategories.EntryExit;
            Levels[11] = CdfProviderSeverities.EntryExit;
        }
    }
}
