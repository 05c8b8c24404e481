/*
 * Event data carrying the category filter before and after a change. The constructor is internal,
 * so only this assembly can create it.
 */
using System;

namespace Obrotro.Diagnostics.Tracing
{
    public sealed class CategoryFilterChangedEventArgs : EventArgs
    {
        internal CategoryFilterChangedEventArgs(TraceCategoryIds oldCategoryFilter, TraceCategoryIds newCategoryFilter)
        {
            OldCategoryFilter = oldCategoryFilter;
            NewCategoryFilter = newCategoryFilter;
        }

        public TraceCategoryIds OldCategoryFilter { get; private set; }
        public TraceCategoryIds NewCategoryFilter { get; private set; }
    }
}
