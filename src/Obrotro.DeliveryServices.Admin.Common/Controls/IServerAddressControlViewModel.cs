// The view model of a server (base) address entry: the address, and the warnings the entry shows for it.
using System;

namespace Obrotro.DeliveryServices.Admin.Common.Controls
{
    public interface IServerAddressControlViewModel
    {
        string ServerAddress { get; set; }

        /// <summary>The address still holds a wildcard host (as an IIS binding for all host names suggests it).</summary>
        bool IsIncompleteServerAddress { get; set; }

        /// <summary>The address uses plain HTTP, so the entry warns that it is not secured by SSL.</summary>
        bool IsUsingHttpProtocol { get; set; }
    }

    public static class ServerAddressControlViewModelExtensions
    {
        public static bool CheckForWildcharInServerAddress(this IServerAddressControlViewModel viewModel, string serverAddress)
        {
            return serverAddress != null && serverAddress.IndexOf('*') >= 0;
        }

        public static bool CheckForHttpProtocol(this IServerAddressControlViewModel viewModel, string serverAddress)
        {
            return serverAddress != null && serverAddress.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter, StringComparison.OrdinalIgnoreCase);
        }
    }
}
