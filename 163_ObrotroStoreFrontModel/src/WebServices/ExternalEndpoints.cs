using System.Collections.Generic;

using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WebServices
{
    /// <summary>
    /// A collection of endpoints to be used for federation.
    /// </summary>
    public class ExternalEndpoints : List<ExternalEndpoint>, IConfigObject
    {
        public ExternalEndpoints Clone()
        {
            // Each endpoint is deep-copied.
            var clonedEps = new ExternalEndpoints();
            ForEach(ep => clonedEps.Add(ep.Clone()));
            return clonedEps;
        }
    }
}
