/*
 * Merge runs merge only when acceptFile says the path is handled, returns an empty string when it
 * is not, and turns any exception from either call into its message.
 */
using System;

namespace ScoutUtil.Utils.DataMasking.Mergers
{
    public abstract class MergerBase
    {
        protected abstract bool acceptFile(string path);
        protected abstract string merge(string sourcePath, DataContext context);

        public string Merge(string sourcePath, DataContext context)
        {
            try
            {
                if (acceptFile(sourcePath))
                {
                    return merge(sourcePath, context);
                }
            }
            catch (Exception ex)
            {
                return (ex.Message);
            }
            return "";
        }
    }
}
