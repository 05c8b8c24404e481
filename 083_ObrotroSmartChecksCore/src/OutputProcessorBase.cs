using System.Collections;
using System.Collections.Generic;

namespace Obrotro.SmartChecks.Core
{
    /// <summary>
    /// Output processors get their own trace source like checks do, then turn check results into a
    /// dictionary keyed by check id.
    /// </summary>
    public abstract class OutputProcessorBase : TraceSourceProvider
    {
        /// <summary>
        /// Returns a dictionary with the key being the check id and the value being an arbitrary object
        /// </summary>
        /// <param name="checkStatusCollection"></param>
        /// <returns></returns>
        public abstract IDictionary Convert(IEnumerable<CheckStatus> checkStatusCollection);
    }
}
