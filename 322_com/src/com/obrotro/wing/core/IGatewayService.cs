using com.obrotro.wing.util;
using System;

namespace com.obrotro.wing.core {

	public interface IGatewayService{

		/// Whether or not the gateway service is enabled.
		bool Enabled {get;}

		/// Determines whether or not there is an applicable service to redirect the client to.
		/// @param context the context of the request to find a gateway for
		/// @return a GatewayServiceResult if form fields need to be wrapped and client needs to redirect.
		GatewayServiceResult FindGateway(GatewayServiceContext context);

		/// <summary>
		/// Gives the STA client to use in place of the one passed in.
		/// </summary>
		IStaClient GetReplacementStaClient(IStaClient staClient);

        /// <summary>
        /// As above, choosing by product and the restricted points of presence.
        /// </summary>
        IStaClient GetReplacementStaClient(IStaClient staClient, String product, String restrictPoPs);
	}
}
