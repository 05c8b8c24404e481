namespace Obrotro.Diagnostics.Tracing
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The definitions for the various categories that CDF can log.
    /// These can be sent to a <seealso cref="TraceSource"/>.
    /// </summary>
    [Flags()]
    public enum TraceCategoryIds
    {
        /// <summary>
        /// No category.
        /// </summary>
        None        = 0,

        /// <summary>
        /// Critical: the bit that SourceLevels.Critical uses.
        /// </summary>
        Critical    = 0x00001,

        /// <summary>
        /// Level 1 - Error.
        /// </summary>
        Error       = 0x00001 << 1,

        /// <summary>
        /// Level 2 - Warning.
        /// </summary>
        Warning     = 0x00002 << 1,

        /// <summary>
        /// Level 3 - Information.
        /// </summary>
        Information = 0x00004 << 1,

        /// <summary>
        /// Level 4 - Verbose.
        /// </summary>
        Verbose     = 0x00008 << 1,

        /// <summary>
        /// Performance related events.
        /// </summary>
        Performance = 0x00010 << 1,

        /// <summary>
        /// Method entry/exit events.
        /// </summary>
        EntryExit   = 0x00020 << 1,

        /// <summary>
        /// All.
        /// </summary>
        All         = -1
    }
}
