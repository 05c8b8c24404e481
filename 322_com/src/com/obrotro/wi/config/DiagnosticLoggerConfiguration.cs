/*
 * Holds duplicate-log settings, with the limit starting at 10 and the interval at 60.
 */
namespace com.obrotro.wi.config
{
    using System;

    public class DiagnosticLoggerConfiguration
    {
        public DiagnosticLoggerConfiguration()
        {
            this.DuplicateLogLimit = 10;
            this.DuplicateLogInterval = 60;
        }

        public uint DuplicateLogInterval { get; set; }
        public uint duplicateLogLimit;

        public uint DuplicateLogLimit
        {
            get { return this.duplicateLogLimit; }
            set
            {
                // A zero limit is rejected with ArgumentException; the interval has no such check
                // and accepts zero.
                if (value == 0)
                {
                    throw new ArgumentException("Limit must be greater than zero");
                }

                this.duplicateLogLimit = value;
            }
        }
    }
}
