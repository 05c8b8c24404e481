/*
 * Read-only snapshot of a provider's capture state, raised with capture-session change events. It
 * holds whether capture is active, the level, the flag and the category filter. Only code inside
 * the assembly can create it.
 */
using System;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Event arguments for CdfProvider.CaptureSessionChanged events.
    /// </summary>
    public sealed class CdfCaptureChangedEventArgs : EventArgs
    {
        internal CdfCaptureChangedEventArgs(bool isCapturing, int level, int flag, TraceCategoryIds categoryFilter)
        {
            IsCapturing = isCapturing;
            Level = level;
            Flag = flag;
            CategoryFilter = categoryFilter;
        }

        public TraceCategoryIds CategoryFilter { get; private set; }
        public bool IsCapturing { get; private set; }
        public int Level { get; private set; }
        public int Flag { get; private set; }
    }
}
