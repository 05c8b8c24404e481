using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.obrotro.wing.core.simpleaggregator
{
    /// <summary>
    /// Similar to an enumerator except you deal with an enumerable
    /// of results instead of one result at a time.
    /// </summary>
    public interface IFarmCursor
    {
        /// <summary>
        /// farmQuerier is applied to providers and the cursor yields the results as an enumerable
        /// rather than one at a time.
        /// </summary>
        IEnumerable<EnumerationResultEx> GetResults(Func<IProvider, EnumerationResultEx> farmQuerier);
    }

    public interface IFarmCursorAsync
    {
        /// <summary>
        /// Async form: farmQuerier returns a task per provider and the results come back as one
        /// list.
        /// </summary>
        Task<List<EnumerationResultEx>> GetResults(Func<IProvider, Task<EnumerationResultEx>> farmQuerier);
    }
}
