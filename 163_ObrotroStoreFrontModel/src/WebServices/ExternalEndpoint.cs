/*
 * Describes a federated endpoint by its id, its URL and a list of capability strings. The
 * constructor starts the capability list empty.
 */
using System;
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WebServices
{
    /// <summary>
    /// A .NET class representing a federated Endpoint
    /// </summary>
    public class ExternalEndpoint : IConfigObject
    {
        public string Id { get; set; }

        public Uri Url { get; set; }

        public List<string> Capabilities { get; private set; }

        public ExternalEndpoint()
        {
            Capabilities = new List<string>();
        }

        /// <summary>
        /// The clone gets its own copy of the Capabilities list, so adding or removing a capability
        /// on one object does not affect the other. Id and Url are copied by reference.
        /// </summary>
        public ExternalEndpoint Clone()
        {
            var c = new ExternalEndpoint()
                                {
                                    Capabilities = new List<string>(Capabilities), 
                                    Id = Id, 
                                    Url = Url
                                };

            return c;
        }

        public override string ToString()
        {
            // Url must be set before ToString is called, because AbsoluteUri is read from it
            // directly.
            return Url.AbsoluteUri;
        }
    }
}
