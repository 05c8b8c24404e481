/*
 * Pairs a store with its Explicit JSON endpoint URL, as GetExplictJsonEndpoints produces them.
 * Both values are required and are set only in the constructor.
 */
using System;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.StoreFront.Authentication.Explicit
{
    public class ExplicitJsonEndPoint
    {
        public ExplicitJsonEndPoint(string jsonEndPointUri, StoreService store)
        {
            // A null for either argument throws ArgumentNullException naming it, but an empty URL
            // string is accepted.
            if (jsonEndPointUri == null)
            {
                throw new ArgumentNullException("jsonEndPointUri");
            }
            if (store == null) {
                throw new ArgumentNullException("store");   
            }
            ExplicitJsonEndPointUrl = jsonEndPointUri;
            Store = store;
        }

        public string ExplicitJsonEndPointUrl
        {
            get;
            private set;
        }

        public StoreService Store
        {
            get;
            private set;
        }
    }
}
