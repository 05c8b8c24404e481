// Stand-in for Obrotro.CloudServices.ServiceRuntime.ApiClient (not in the repository): the service
// address of the client base, which the identity client (183) hands on through its interface.
namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    using System;

    public partial class ServiceClient
    {
        /// <summary>
        /// The service URI that request paths are resolved against.
        /// </summary>
        public Uri BaseAddress
        {
            get { return serviceUri; }
        }
    }
}
