namespace Obrotro.DeliveryServicesClients.Resources {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Threading.Tasks;
	using Obrotro.DeliveryServices.DazzleResources.Contract;
	using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
	using Obrotro.DeliveryServicesClients.Utilities;

	/// <summary>
	/// Interface for issuing Resource-related HTTP requests.
	/// </summary>
	public interface IResourcesClient {
		/// <summary>
		/// Retrieves resources
		/// </summary>
		/// <param name="serviceUrl">The server URL</param>
		/// <param name="token">The authentication token</param>
		/// <param name="fullEnumeration">True if full enumeration is requested</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Resources</returns>
		ResourcesDto GetResources(string serviceUrl, string token, bool fullEnumeration,
			Dictionary<string, string> extraHeaders, string clientAddress, string clientName,
			out ObneZoChallenge challenge);

		/// <summary>
		/// Retrieves resources
		/// </summary>
		/// <param name="serviceUrl">The server URL</param>
		/// <param name="token">The authentication token</param>
		/// <param name="fullEnumeration">True if full enumeration is requested</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <returns>GetResourcesResult</returns>
		Task<GetResourcesResult> GetResourcesAsync(string serviceUrl, string token, bool fullEnumeration,
			Dictionary<string, string> extraHeaders, string clientAddress, string clientName);

		/// <summary>
		/// Retrieves details of a single resource
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Resource Data</returns>
		ResourceDto GetResourceDetails(string serviceUrl, string token, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName, out ObneZoChallenge challenge);

		/// <summary>
		/// Retrieves the image data
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="size">The desired icon size (the server will pick the closest approximation to this)</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Icon Data in PNG format</returns>
		Image GetPNGImage(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName, out ObneZoChallenge challenge);

		/// <summary>
		/// Retrieves the data of an ICO format icon
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="size">The desired icon size in pixels (the server will pick the closest approximation to this)</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <returns>Icon Data</returns>
		byte[] GetPNGImageData(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName);

		/// <summary>
		/// Retrieves the image data
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="size">The desired icon size (the server will pick the closest approximation to this)</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Icon Data in PNG format</returns>
		byte[] GetPNGImageData(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName, out ObneZoChallenge challenge);

		/// <summary>
		/// Get the Obrotro Receiver launch URL form a resource with a given Id
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="deviceId">The device Id (typically the IP address of the machine running the Receiver)</param>
		/// <param name="showDesktopViewer"><b>True</b> if the Desktop Viewer should be shown during launch.</param>
		/// <param name="displayNameDesktopTitle">If this is a desktop launch, the desktop viewer title.</param>
		/// <param name="createFileFetchTicket"><b>True</b> to request by-reference ICA file fetch. Note this should generally only be used by the StoreFront Management Console.</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="icaTemplate"> ICA template selection</param>
		/// <param name="launcher">Launcher program selection</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Output from launch request</returns>
		LaunchResultDto Launch(string serviceUrl, string token, string clientAddress, string deviceId,
			bool showDesktopViewer, string displayNameDesktopTitle, bool createFileFetchTicket,
			IDictionary<string, string> extraHeaders, string icaTemplate, string launcher, out ObneZoChallenge challenge);

		/// <summary>
		/// Launch a given resource with the request method "SubscriptionUpdate"
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="data">Data containing what to subscribe/unsubscribe</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Output from launch request</returns>
		SubscriptionResultDto Subscription(string serviceUrl, string token, SubscriptionUpdateDto data,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge);

		/// <summary>
		/// Update the subscription data of Dazzle
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="data">Data containing what to subscribe/unsubscribe</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Output from launch request</returns>
		SubscriptionResultDto UpdateSubscriptionData(string serviceUrl, string token, SubscriptionUpdateDto data,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge);

		/// <summary>
		/// Shut down a machine with a desktop resource that the user is currently connected to.
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="clientAddress">Client IP address</param>
		/// <param name="deviceId">The device Id (typically the IP address of the machine that is currently connected to the desktop)</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Output from user power off</returns>
		MachinePowerOffResultDto PowerOff(string serviceUrl, string token, string clientAddress, string deviceId,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge);

		/// <summary>
		/// Attempt to assign a user to an available desktop virtual machine.
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="clientAddress">Client IP address</param>
		/// <param name="deviceId">The device Id (typically the IP address of the machine currently connected as a client to that desktop virtual machine)</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Output from desktop assignment</returns>
		AssignDesktopResultDto AssignDesktop(string serviceUrl, string token, string clientAddress, string deviceId,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge);
	}
}
