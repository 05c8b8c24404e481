// Stand-in for Obrotro.CloudServices.ServiceRuntime.ApiClient (not in the repository): a service client
// made directly for a service URI and key, and a plain JSON GET, as 207's feature canary client uses them.
namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    using System.Threading;
    using System.Threading.Tasks;

    public partial class ServiceClient
    {
        public ServiceClient(string serviceUri, ServiceKeyParameters parameters)
            : this(serviceUri, parameters, null, true)
        {
        }

        /// <summary>
        /// Gets <paramref name="path"/> below the service URI and reads its JSON answer; an error status throws.
        /// </summary>
        public async Task<T> GetAsync<T>(string path)
        {
            string uri = BaseAddress.AbsoluteUri.TrimEnd('/') + "/" + path.TrimStart('/');
            using (var response = await RawGetAsync(CancellationToken.None, uri).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await ReadContentAsync<T>(response, CancellationToken.None).ConfigureAwait(false);
            }
        }
    }
}
