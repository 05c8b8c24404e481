/*
 * Defines twelve fixed trace categories, each a shared instance pairing an array index, a display
 * name, a filter id and a System.Diagnostics TraceEventType. Providers index per-category tables
 * by Index, and those tables are sized by Count, so indexes run from 0 to 11 without gaps. Extra
 * categories made by name reuse the Information index.
 */
using System;
using System.Diagnostics;

namespace Obrotro.Diagnostics.Tracing
{
    public sealed class TraceCategory
    {
        /// <summary>
        /// This must equal the number of index constants below. Tables such as SmsCodes are
        /// allocated with this size, and an index at or above it would fall outside them.
        /// </summary>
        public const int Count = 12;

        public const int CriticalIndex = 0;
        public const int ErrorIndex = 1;
        public const int WarningIndex = 2;
        public const int InformationIndex = 3;
        public const int VerboseIndex = 4;
        public const int StartIndex = 5;
        public const int StopIndex = 6;
        public const int SuspendIndex = 7;
        public const int ResumeIndex = 8;
        public const int TransferIndex = 9;
        public const int PerformanceIndex = 10;
        public const int EntryExitIndex = 11;

        public const string CriticalName = "Critical";
        public const string ErrorName = "Error";
        public const string WarningName = "Warning";
        public const string InformationName = "Information";
        public const string VerboseName = "Verbose";
        public const string StartName = "Start";
        public const string StopName = "Stop";
        public const string SuspendName = "Suspend";
        public const string ResumeName = "Resume";
        public const string TransferName = "Transfer";
        public const string PerformanceName = "Performance";
        public const string EntryExitName = "EntryExit";

        /// <summary>
        /// Index and Name are readonly. CategoryId and EventType are public mutable fields, so any
        /// change to them affects every user of the shared instance.
        /// </summary>
        public readonly int Index;
        public readonly string Name;
        public TraceCategoryIds CategoryId;
        public TraceEventType EventType;

        public static readonly TraceCategory Critical = new TraceCategory(CriticalIndex, CriticalName, TraceCategoryIds.Error, TraceEventType.Critical);
        public static readonly TraceCategory Error = new TraceCategory(ErrorIndex, ErrorName, TraceCategoryIds.Error, TraceEventType.Error);
        public static readonly TraceCategory Warning = new TraceCategory(WarningIndex, WarningName, TraceCategoryIds.Warning, TraceEventType.Warning);
        public static readonly TraceCategory Information = new TraceCategory(InformationIndex, InformationName, TraceCategoryIds.Information, TraceEventType.Information);
        public static readonly TraceCategory Verbose = new TraceCategory(VerboseIndex, VerboseName, TraceCategoryIds.Verbose, TraceEventType.Verbose);
        /// <summary>
        /// The lifecycle categories, Start through Transfer, use TraceCategoryIds.None as their
        /// filter id.
        /// </summary>
        public static readonly TraceCategory Start = new TraceCategory(StartIndex, StartName, TraceCategoryIds.None, TraceEventType.Start);
        public static readonly TraceCategory Stop = new TraceCategory(StopIndex, StopName, TraceCategoryIds.None, TraceEventType.Stop);
        public static readonly TraceCategory Suspend = new TraceCategory(SuspendIndex, SuspendName, TraceCategoryIds.None, TraceEventType.Suspend);
        public static readonly TraceCategory Resume = new TraceCategory(ResumeIndex, ResumeName, TraceCategoryIds.None, TraceEventType.Resume);
        public static readonly TraceCategory Transfer = new TraceCategory(TransferIndex, TransferName, TraceCategoryIds.None, TraceEventType.Transfer);
        /// <summary>
        /// Performance and EntryExit map to TraceEventType.Verbose while keeping their own filter
        /// ids.
        /// </summary>
        public static readonly TraceCategory Performance = new TraceCategory(PerformanceIndex, PerformanceName, TraceCategoryIds.Performance, TraceEventType.Verbose);
        public static readonly TraceCategory EntryExit = new TraceCategory(EntryExitIndex, EntryExitName, TraceCategoryIds.EntryExit, TraceEventType.Verbose);

        /// <summary>
        /// Creates an ad hoc named category. It takes InformationIndex, so index-based tables treat
        /// it as Information. CategoryId and EventType are left at their default values.
        /// </summary>
        public TraceCategory(string name)
        {
            Index = InformationIndex;
            Name = name;
        }

        TraceCategory(int index, string name, TraceCategoryIds categoryId, TraceEventType eventType)
        {
            Index = index;
            Name = name;
            CategoryId = categoryId;
            EventType = eventType;
        }

        /// <summary>
        /// For example, Error renders as "Error (1)".
        /// </summary>
        public override string ToString()
        {
            return Name + " (" + Index + ")";
        }
    }
}
