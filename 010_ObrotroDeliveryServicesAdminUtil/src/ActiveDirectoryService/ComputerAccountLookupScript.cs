/*
 * Runs a computer account lookup for a fixed list of names by handing them to
 * AccountSearcher.LookupComputers and returning its dictionary.
 */
using System;
using System.Collections.Generic;
using Obrotro.Console.Common;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    public sealed class ComputerAccountLookupScript
    {
        private readonly IEnumerable<string> _names;

        public ComputerAccountLookupScript(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            _names = names;
        }

        /// <summary>
        /// Each call repeats the lookup, and nothing is cached between calls.
        /// </summary>
        public IDictionary<string, AccountLookupResult> Run()
        {
            return AccountSearcher.LookupComputers(_names);
        }
    }
}
