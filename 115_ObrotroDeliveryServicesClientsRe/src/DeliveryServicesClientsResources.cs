namespace Obrotro.DeliveryServicesClients.Resources {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Threading.Tasks;
	using System.Web;
	using System.Xml;
	using System.Xml.Serialization;
	using Obrotro.DeliveryServices.DazzleResources.Contract;
	using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
	using Obrotro.DeliveryServicesClients.Resources.RequestHandler;
	using Obrotro.DeliveryServicesClients.Utilities;

	/// <summary>
	/// Provides a client for issuing Resource-related HTTP requests.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "We don't have any unmanaged resources")]
	public class ResourcesClient : IResourcesClient {
		/// <summary>
		/// The "icon" verb for accessing the resource service
		/// </summary>
		public const String METHOD_ICON = "icon";

		/// <summary>
		/// The "launch" verb for accessing the resource service through the Launch.ica API
		/// </summary>
		public const String METHOD_LAUNCH_ICA = "ica";

		/// <summary>
		/// The "launch" verb for accessing the resource service through the Launch.aspx API
		/// </summary>
		public const String METHOD_LAUNCH_RADE = "rade";

		/// <summary>
		/// The MIME type this client accepts for icon data.
		/// </summary>
		public const String PNG_MIMETYPE = "image/png";

		/// <summary>
		/// Gets or sets the request handler.
		/// </summary>
		/// <value>The request handler.</value>
		private IResourcesRequestHandler RequestHandler { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourcesClient" /> class.
		/// </summary>
		public ResourcesClient() {
			// Without a custom handler, requests go over HTTP through ResourcesHttpRequestHandler.
			this.RequestHandler = new ResourcesHttpRequestHandler();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourcesClient" /> class using specific request handler.
		/// </summary>
		/// <param name="customHandler">The custom handler.</param>
		public ResourcesClient(IResourcesRequestHandler customHandler) {
			// The handler is stored as given. A null handler fails only later, on the first
			// request.
			this.RequestHandler = customHandler;
		}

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
		public ResourcesDto GetResources(string serviceUrl, string token, bool fullEnumeration,
			Dictionary<string, string> extraHeaders, string clientAddress, string clientName,
			out ObneZoChallenge challenge)
		{
			ResourcesDto result = null;
			challenge = null;

			// Every public operation follows the same contract. On success the DTO comes back and
			// the challenge stays null. If the server answers with an authentication challenge,
			// the result is null and the challenge is set. Any other exception is rethrown by
			// TryGetChallenge and reaches the caller.
			try {
				WebResponseWrapper response =
					this.RequestHandler.GetResources(
						AddEnumerationRequestUriValues(serviceUrl, fullEnumeration, clientAddress, clientName), token, extraHeaders);

				result = ProcessGetResourcesResponse(response);
			}
			catch (Exception exception) {
				// This sets the challenge or throws, so the method never returns with both the
				// result and the challenge null after a failure.
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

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
		public async Task<GetResourcesResult> GetResourcesAsync(string serviceUrl, string token, bool fullEnumeration,
			Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
		{
			// The async version cannot use an out parameter, so the DTO and the challenge travel
			// together in one result object. At most one of the two is set.
			var result = new GetResourcesResult();
			try {
				var response =
					await
						this.RequestHandler.GetResourcesAsync(
							AddEnumerationRequestUriValues(serviceUrl, fullEnumeration, clientAddress, clientName), token, extraHeaders);
				result.ResourcesDto = ProcessGetResourcesResponse(response);
			}
			catch (Exception ex) {
				result.AuthChallenge = this.TryGetChallenge(ex, serviceUrl);
			}

			return result;
		}

		/// <summary>
		/// A wrapper that carries a live response is parsed straight from its stream, and the
		/// stream is disposed once parsing ends. Otherwise the buffered Contents string is parsed.
		/// </summary>
		private static ResourcesDto ProcessGetResourcesResponse(WebResponseWrapper response) {
			if (response.Response != null) {
				using (Stream outStream = response.Response.GetResponseStream()) {
					return XmlParser<ResourcesDto>.Parse(outStream);
				}
			}

			return XmlParser<ResourcesDto>.Parse(response.Contents);
		}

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
		public ResourceDto GetResourceDetails(string serviceUrl, string token, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName, out ObneZoChallenge challenge)
		{
			ResourceDto result = null;
			challenge = null;

			try {
				WebResponseWrapper response =
					this.RequestHandler.GetResourceDetails(
						AddEnumerationRequestUriValues(serviceUrl, false, clientAddress, clientName), token, extraHeaders);
				// Details use the enumeration query values with fullEnumeration false, so the
				// images group is never requested here.
				result = XmlParser<ResourceDto>.Parse(response.Contents);
			}
			catch (Exception exception) {
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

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
		public Image GetPNGImage(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName, out ObneZoChallenge challenge)
		{
			Image result = null;

			challenge = null;

			try {
				// serviceUrl is reassigned here. From this point the catch block parses any
				// challenge against the URL that carries the size segment and the query values.
				serviceUrl = AddImageRequestUriValues(serviceUrl, size, clientAddress, clientName);
				WebResponseWrapper response = this.RequestHandler.GetImage(serviceUrl, token, extraHeaders);
				// The image is decoded from the raw response stream, so this call needs the
				// wrapper's Response to be set.
				result = Image.FromStream(response.Response.GetResponseStream());
			}
			catch (Exception exception) {
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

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
		public byte[] GetPNGImageData(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName)
		{
			// This overload discards the challenge. When a challenge occurs the image is null, and
			// ImageToByteArray then returns null.
			ObneZoChallenge authChallenge;

			Image image = this.GetPNGImage(serviceUrl, token, size, extraHeaders, clientAddress, clientName,
				out authChallenge);

			byte[] imageData = ResourcesClientHelper.ImageToByteArray(image);

			return imageData;
		}

		/// <summary>
		/// Retrieves the image data
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="size">The desired icon size (the server will pick the closest approximation to this)</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <param name="authChallenge">Obrotro authentication challenge</param>
		/// <returns>Icon Data in PNG format</returns>
		public byte[] GetPNGImageData(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders,
			string clientAddress, string clientName, out ObneZoChallenge authChallenge)
		{
			Image image = this.GetPNGImage(serviceUrl, token, size, extraHeaders, clientAddress, clientName,
				out authChallenge);

			// An image is only returned when no challenge was raised. After a challenge the caller
			// gets null and the challenge.
			if (authChallenge == null)
			{
				return ResourcesClientHelper.ImageToByteArray(image);
			}

			return null;
		}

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
		public LaunchResultDto Launch(string serviceUrl, string token, string clientAddress, string deviceId,
			bool showDesktopViewer, string displayNameDesktopTitle, bool createFileFetchTicket,
			IDictionary<string, string> extraHeaders, string icaTemplate, string launcher, out ObneZoChallenge challenge)
		{
			LaunchResultDto result = null;
			challenge = null;

			try {
				// The device id fills both ClientName and DeviceId. The CAS data and the CAS DS
				// authentication flags are always requested.
				var launchParameters = new LaunchParametersDto {
					Display = DisplayTypeDto.Browser,
					ClientAddress = clientAddress,
					ClientName = deviceId,
					DeviceId = deviceId,
					Title = displayNameDesktopTitle,
					ShowDesktopViewer = showDesktopViewer,
					Template = icaTemplate,
					Launcher = launcher,
					CreateFileFetchTicket = createFileFetchTicket,
					IncludeCasData = true,
					IncludeCasDsAuth = true
				};

				WebResponseWrapper response = this.RequestHandler.Launch(serviceUrl, token, launchParameters, extraHeaders);

				result = Serialization.DeserializeXml<LaunchResultDto>(response.Contents);
			}
			catch (Exception exception) {
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

		/// <summary>
		/// Launch a given resource with the request method "SubscriptionUpdate"
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="data">Data containing what to subscribe/unsubscribe</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Output from launch request</returns>
		public SubscriptionResultDto Subscription(string serviceUrl, string token, SubscriptionUpdateDto data,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
		{
			SubscriptionResultDto result = null;
			challenge = null;

			try {
				WebResponseWrapper response = this.RequestHandler.UpdateSubscription(serviceUrl, token, data, extraHeaders);

				// The request accepts both a subscription result and a subscription conflict, but
				// only the result media type is deserialized. Any other content type, a conflict
				// included, returns null with no challenge. The comparison is exact and
				// case-sensitive.
				if (response.Response.ContentType.Equals("application/vnd.obrotro.subscriptionresult+xml")) {
					result = Serialization.DeserializeXml<SubscriptionResultDto>(response.Contents, true);
				}
			}
			catch (Exception exception) {
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

		/// <summary>
		/// Update the subscription data of Dazzle
		/// </summary>
		/// <param name="serviceUrl">The URL to which the client will connect</param>
		/// <param name="token">Token containing user details</param>
		/// <param name="data">Data containing what to subscribe/unsubscribe</param>
		/// <param name="extraHeaders">Any headers which need to be extracted from incoming requests</param>
		/// <param name="challenge">Obrotro authentication challenge</param>
		/// <returns>Output from launch request</returns>
		public SubscriptionResultDto UpdateSubscriptionData(string serviceUrl, string token, SubscriptionUpdateDto data,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
		{
			SubscriptionResultDto result = null;
			challenge = null;

			try {
				WebResponseWrapper response = this.RequestHandler.UpdateSubscription(serviceUrl, token, data, extraHeaders);

				// This works the same way as Subscription: a response of any other content type
				// yields a null result.
				if (response.Response.ContentType.Equals("application/vnd.obrotro.subscriptionresult+xml")) {
					result = Serialization.DeserializeXml<SubscriptionResultDto>(response.Contents, true);
				}
			}
			catch (Exception exception) {
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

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
		public MachinePowerOffResultDto PowerOff(string serviceUrl, string token, string clientAddress, string deviceId,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
		{
			MachinePowerOffResultDto result = null;
			challenge = null;

			try {
				// As in Launch, the device id is sent as ClientName.
				var powerOffParameters = new MachinePowerOffParametersDto {
					ClientAddress = clientAddress,
					ClientName = deviceId
				};

				WebResponseWrapper response = this.RequestHandler.PowerOff(serviceUrl, token, powerOffParameters, extraHeaders);

				result = Serialization.DeserializeXml<MachinePowerOffResultDto>(response.Contents, true);
			}
			catch (Exception exception) {
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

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
		public AssignDesktopResultDto AssignDesktop(string serviceUrl, string token, string clientAddress, string deviceId,
			Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
		{
			AssignDesktopResultDto result = null;
			challenge = null;

			try {
				var assignDesktopParameters = new AssignDesktopParametersDto {
					ClientAddress = clientAddress,
					ClientName = deviceId
				};

				WebResponseWrapper response = this.RequestHandler.AssignDesktop(serviceUrl, token, assignDesktopParameters, extraHeaders);

				result = Serialization.DeserializeXml<AssignDesktopResultDto>(response.Contents, true);
			}
			catch (Exception exception) {
				challenge = this.TryGetChallenge(exception, serviceUrl);
			}

			return result;
		}

		/// <summary>
		/// Adds enumeration parameters to the request URI for the resource service
		/// </summary>
		/// <param name="resourcesServiceUrl">The base resource service URL</param>
		/// <param name="fullEnumeration">True if full enumeration is requested</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <returns>The resource service URL with the appropriate query string values</returns>
		private static string AddEnumerationRequestUriValues(string resourcesServiceUrl, bool fullEnumeration,
			string clientAddress, string clientName)
		{
			// The repeated "group" keys are kept as separate pairs, so the query carries one
			// group=... entry per group, in this order.
			List<Tuple<string, string>> gets = new List<Tuple<string, string>> {
				new Tuple<string, string>("group", "core"),
				new Tuple<string, string>("group", "launch"),
				new Tuple<string, string>("group", "keywords"),
				new Tuple<string, string>("group", "sub"),
				new Tuple<string, string>("group", "vm"),
				new Tuple<string, string>("group", "desktop"),
				new Tuple<string, string>("group", "fta"),
			};

			// Image data is asked for only on full enumeration, which keeps partial enumerations
			// smaller.
			if (fullEnumeration) {
				gets.Add(new Tuple<string, string>("group", "images"));
			}

			// Values are URL-encoded here because AppendQueryStringValues joins the pairs without
			// encoding them. Empty or null values are left out entirely.
			if (!string.IsNullOrEmpty(clientAddress)) {
				gets.Add(new Tuple<string, string>("clientAddress", HttpUtility.UrlEncode(clientAddress)));
			}

			if (!string.IsNullOrEmpty(clientName)) {
				gets.Add(new Tuple<string, string>("clientName", HttpUtility.UrlEncode(clientName)));
			}

			return AppendQueryStringValues(resourcesServiceUrl, gets);
		}

		/// <summary>
		/// Adds parameters to the request URI for an image request
		/// </summary>
		/// <param name="url">Base URL</param>
		/// <param name="size">The size of image to request</param>
		/// <param name="clientAddress">The IP address of receiver end</param>
		/// <param name="clientName">The DNS name of receiver end ("ClientName" property in CWA)</param>
		/// <returns>Base URL with values appended</returns>
		private static string AddImageRequestUriValues(string url, int size, string clientAddress, string clientName) {
			// The size becomes a path segment, not a query value. For example, ".../icon" with
			// size 32 becomes ".../icon/32" before the query values are added.
			var segments = new List<string>();
			segments.Add(size.ToString());
			url = AppendUriSegments(url, segments);

			var gets = new List<Tuple<string, string>>();
			if (!string.IsNullOrEmpty(clientAddress)) {
				gets.Add(new Tuple<string, string>("clientAddress", HttpUtility.UrlEncode(clientAddress)));
			}

			if (!string.IsNullOrEmpty(clientName)) {
				gets.Add(new Tuple<string, string>("clientName", HttpUtility.UrlEncode(clientName)));
			}

			url = AppendQueryStringValues(url, gets);

			return url;
		}

		/// <summary>
		/// Appends a set of query string values to a specific URL
		/// </summary>
		/// <param name="url">The base URL</param>
		/// <param name="values">The query string values in name-value tuples (name first), ie (valueName, value)</param>
		/// <returns>The URL with the query string values appended</returns>
		private static string AppendQueryStringValues(string url, IEnumerable<Tuple<string, string>> values)
		{
			// A null or empty URL comes back unchanged, with no values added.
			if (!string.IsNullOrEmpty(url)) {
				UriBuilder builder = new UriBuilder(url);
				// The parsed existing values come back decoded, and they are written back without
				// re-encoding. A key that repeats in the original query collapses into one entry
				// with comma-joined values, so "?a=1&a=2" becomes "a=1,2".
				System.Collections.Specialized.NameValueCollection queryValues =
					System.Web.HttpUtility.ParseQueryString(builder.Query);

				List<Tuple<string, string>> names =
					queryValues.AllKeys.Select(k => new Tuple<string, string>(k, queryValues[k]))
						.ToList();

				names.AddRange(values);

				// The setter supplies the leading "?", so none is added here.
				builder.Query = string.Join("&", names.Select(x => x.Item1 + "=" + x.Item2));
				url = builder.Uri.ToString();
			}

			return url;
		}

		/// <summary>
		/// Appends a set of URI segments to a specific URL
		/// </summary>
		/// <param name="url">The base URL</param>
		/// <param name="values">The URI segments</param>
		/// <returns>The URL with URI segments appended</returns>
		private static string AppendUriSegments(string url, IEnumerable<string> values) {
			var builder = new UriBuilder(url);
			// A "/" is always inserted between the existing path and the new segments. A path of
			// "/a" with the segments ["32"] gives "/a/32".
			builder.Path = builder.Path + "/" + String.Join("/", values);
			url = builder.Uri.ToString();
			return url;
		}

		/// <summary>
		/// Attempts to determine if an exception corresponds with a Obrotro authentication challenge
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="serviceUrl">The service URL</param>
		/// <returns>The challenge (or null if the exception does not correspond with a challenge)</returns>
		private ObneZoChallenge TryGetChallenge(Exception ex, string serviceUrl) {
			WebException webException = ex as WebException;
			// Only a WebException that the challenge type recognizes counts as a challenge. Every
			// other exception propagates.
			if ((webException != null) && ObneZoChallenge.IsObneZoChallenge(webException)) {
				// The challenge is resolved relative to the service URL, so that URL must be
				// absolute or the Uri constructor throws.
				ObneZoChallenge challenge = ObneZoChallenge.Parse(webException, new Uri(serviceUrl));
				return challenge;
			}

			throw (ex);
		}
	}

	/// <summary>
	/// Result type for GetResourcesAsync
	/// </summary>
	public class GetResourcesResult {
		/// <summary>
		/// ResourcesService results
		/// </summary>
		public ResourcesDto ResourcesDto { get; set; }

		/// <summary>
		/// Authentication challenge
		/// </summary>
		public ObneZoChallenge AuthChallenge { get; set; }
	}

	/// <summary>
	/// Common image methods.
	/// </summary>
	public static class ResourcesClientHelper {
		/// <summary>
		/// Returns an array of bytes from given image.
		/// </summary>
		/// <param name="image">The image to convert.</param>
		/// <returns>Byte array, null if no image is given.</returns>
		public static byte[] ImageToByteArray(Image image) {
			// A null image, such as after a challenge, gives null instead of an exception.
			if (image == null) {
				return null;
			}

			byte[] imageData;

			using (var outStream = new MemoryStream()) {
				// The image is saved in its own decoded format, so the bytes are PNG only when the
				// server actually sent PNG.
				image.Save(outStream, image.RawFormat);
				imageData = outStream.ToArray();
			}

			return imageData;
		}
	}

	/// <summary>
	/// Helper class for parsing XML to/from data objects
	/// </summary>
	/// <typeparam name="T">The data object type</typeparam>
	public class XmlParser<T> {
		/// <summary>
		/// The XML serializer
		/// </summary>
		private static readonly XmlSerializer serializer
			= new XmlSerializer(typeof (T));

		/// <summary>
		/// The default settings for XML parsing
		/// </summary>
		private static readonly XmlReaderSettings settings
			= new XmlReaderSettings {
				IgnoreWhitespace = true,
				IgnoreComments = true,
				IgnoreProcessingInstructions = true
			};

		/// <summary>
		/// Parses an XML string to an object
		/// </summary>
		/// <param name="xml">The XML to parse</param>
		/// <returns>The populated object</returns>
		public static T Parse(string xml) {
			// Both readers are disposed once parsing finishes, so the returned object must not
			// depend on them.
			using (var textReader = new StringReader(xml)) {
				using (var xmlReader = XmlReader.Create(textReader, settings)) {
					return Parse(xmlReader);
				}
			}
		}

		/// <summary>
		/// Parses a stream of XML to an object
		/// </summary>
		/// <param name="xmlStream">The stream containing XML</param>
		/// <returns>The populated object</returns>
		public static T Parse(Stream xmlStream) {
			// Disposing the XmlReader here also closes the caller's stream under the default
			// settings.
			using (var xmlReader = XmlReader.Create(xmlStream, settings)) {
				return Parse(xmlReader);
			}
		}

		/// <summary>
		/// Parses XML from an XML reader to an object
		/// </summary>
		/// <param name="reader">The reader from which to read the XML</param>
		/// <returns>The populated object</returns>
		public static T Parse(XmlReader reader) {
			// Malformed XML or a mismatched root element makes Deserialize throw an
			// InvalidOperationException. Callers of this parser do not catch it as a challenge, so
			// it is rethrown.
			return (T) serializer.Deserialize(reader);
		}
	}
}
