using System;
using System.Collections.Generic;
using com.obrotro.wing.core.xmlclient.types;

namespace com.obrotro.wing.core.mpssourceimpl {
    /// <summary>
    /// Storage for a list of applications, and the query status that went with them
    /// </summary>
    public class AppSet {
        /// <summary>
        /// A null list is refused, so consumers can iterate Apps without a null check; an empty
        /// list is fine.
        /// </summary>
        public AppSet(List<App> apps, QueryStatus status) {
            if (apps == null) {
                throw new ArgumentNullException("apps");
            }
            Apps = apps;
            Status = status;
        }

        public List<App> Apps { get; private set; }
        public QueryStatus Status { get; private set; }
    }
}
