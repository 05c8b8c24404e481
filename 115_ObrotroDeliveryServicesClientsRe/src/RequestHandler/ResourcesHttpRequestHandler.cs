namespace Obrotro.DeliveryServicesClients.Resources.RequestHandler {
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Obrotro.DeliveryServices.DazzleResources.Contract;
	using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
	using Obrotro.DeliveryServicesClients.Utilities;

	/// <summary>
	/// The http request handler for retrieving resources
	/// </summary>
	public class ResourcesHttpRequestHandler : IResourcesRequestHandler {
		/// <summary>
		/// Retrieves resources
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public WebResponseWrapper GetResources(string url, string token, Dictionary<string, string> extraHeaders) {
			// The request parameters are shared with GetResourcesAsync, so both paths send the
			// same method, Accept header and extra headers.
			var response = HttpHelpers.ReceiveResponse(url, token, this.GetResourcesHttpRequestParameters(extraHeaders), null);

			return response;
		}

		/// <summary>
		/// Retrieves resources
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public async Task<WebResponseWrapper> GetResourcesAsync(string url, string token, Dictionary<string, string> extraHeaders) {
			// Null is passed as the body, so no request content is serialized for this GET.
			var response = await HttpHelpers.ReceiveResponseAsync(url, token, this.GetResourcesHttpRequestParameters(extraHeaders), null);

			return response;
		}

		/// <summary>
		///	Returns http request parameters for GetResources
		/// </summary>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>HttpRequestParameters</returns>
		private HttpRequestParameters GetResourcesHttpRequestParameters(Dictionary<string, string> extraHeaders) {
			// The Accept value is the resources media type that ResourcesClient parses as a
			// ResourcesDto.
			return new HttpRequestParameters {
				Method = "GET",
				Accept = "application/vnd.obrotro.resources+xml",
				ExtraHeaders = extraHeaders
			};
		}

		/// <summary>
		/// Retrieves details for a specific resource
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public WebResponseWrapper GetResourceDetails(string url, string token, Dictionary<string, string> extraHeaders) {
			// Note that the singular "resource" media type is used here, not the "resources" list
			// type used for enumeration.
			HttpRequestParameters parameters = new HttpRequestParameters {
				Method = "GET",
				Accept = "application/vnd.obrotro.resource+xml",
				ExtraHeaders = extraHeaders
			};

			var response = HttpHelpers.ReceiveResponse(url, token, parameters, null);

			return response;
		}

		/// <summary>
		/// Retrieves an image
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public WebResponseWrapper GetImage(string url, string token, Dictionary<string, string> extraHeaders) {
			// The Accept value uses the shared PNG constant, so the client and this handler agree
			// on the icon type.
			WebResponseWrapper response = HttpHelpers.ReceiveResponse(url, token,
				new HttpRequestParameters {
					ExtraHeaders = extraHeaders,
					Method = "GET",
					Accept = ResourcesClient.PNG_MIMETYPE
				},
				null);
			return response;
		}

		/// <summary>
		/// Launches a particular resource
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="launchParameters">The launch parameters</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public WebResponseWrapper Launch(string url, string token, LaunchParametersDto launchParameters,
			IDictionary<string, string> extraHeaders)
		{
			// No Method is set here, so the verb comes from the default in HttpRequestParameters.
			// The launch parameters object becomes the request body.
			var parameters = new HttpRequestParameters {
				Accept = "application/vnd.obrotro.launchdata+xml",
				ContentType = "application/vnd.obrotro.launchparams+xml",
				ExtraHeaders = extraHeaders,
			};

			var response = HttpHelpers.ReceiveResponse(url, token, parameters, launchParameters);

			return response;
		}

		/// <summary>
		/// Subscribe a particular resource
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="updateSubscriptionData">Data containing what to subscribe/unsubscribe</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public WebResponseWrapper UpdateSubscription(string url, string token, SubscriptionUpdateDto updateSubscriptionData,
			Dictionary<string, string> extraHeaders)
		{
			// Both the result type and the conflict type are accepted. Only the result type is
			// deserialized by the client.
			var parameters = new HttpRequestParameters {
				Accept = "application/vnd.obrotro.subscriptionresult+xml, application/vnd.obrotro.subscriptionconflict+xml",
				ContentType = "application/vnd.obrotro.subscriptionupdate+xml",
				ExtraHeaders = extraHeaders,
			};

			var response = HttpHelpers.ReceiveResponse(url, token, parameters, updateSubscriptionData);

			return response;
		}

		/// <summary>
		/// Shut down a machine with a desktop resource that the user is currently connected to.
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="powerOffParameters"><see cref="MachinePowerOffParametersDto"/> object for POST body</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public WebResponseWrapper PowerOff(string url, string token, MachinePowerOffParametersDto powerOffParameters,
			Dictionary<string, string> extraHeaders)
		{
			// No Method is set, so the default applies. The body is the power-off parameters, sent
			// with the params media type.
			var parameters = new HttpRequestParameters
			{
				Accept = "application/vnd.obrotro.machinepoweroff+xml",
				ContentType = "application/vnd.obrotro.machinepoweroffparams+xml",
				ExtraHeaders = extraHeaders,
			};

			var response = HttpHelpers.ReceiveResponse(url, token, parameters, powerOffParameters);

			return response;
		}

		/// <summary>
		/// Attempt to assign a user to an available desktop virtual machine.
		/// </summary>
		/// <param name="url">The URL to use in the request</param>
		/// <param name="token">The authentication token</param>
		/// <param name="desktopAssignmentParameters">The desktop assignment parameters</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <returns>The response.</returns>
		public WebResponseWrapper AssignDesktop(string url, string token, AssignDesktopParametersDto desktopAssignmentParameters,
			Dictionary<string, string> extraHeaders)
		{
			// POST is set explicitly, and the assignment parameters form the body.
			var parameters = new HttpRequestParameters
			{
				Method = "POST",
				Accept = "application/vnd.obrotro.assigndesktop+xml",
				ContentType = "application/vnd.obrotro.assigndesktopparams+xml",
				ExtraHeaders = extraHeaders,
			};

			var response = HttpHelpers.ReceiveResponse(url, token, parameters, desktopAssignmentParameters);

			return response;
		}
	}
}
