using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// Class containing context data of the request being processed.
	/// </summary>
	/// <remarks>
	/// These properties can be defined and set by a customization module. They are made available to all the customization methods that support this custom context data.
	/// </remarks>
	public class CustomizationContextData
	{
		/// <summary>
		/// InternalStatus starts as an empty concurrent dictionary, so a new instance never holds
		/// null here, even though the property is typed dynamic.
		/// </summary>
		public CustomizationContextData()
		{
			InternalStatus = new ConcurrentDictionary<string, object>();
		}

		/// <summary>
		/// Contains the Http Context data associated with the current request.
		/// </summary>
		/// <remarks>This can be used to gain access to Http specific information such as headers.</remarks>
		public HttpContextBase HttpContext { get; set; }

		/// <summary>
		/// Contains the user identity information associated with the current request.
		/// </summary>
		/// <remarks>
		/// If running under Http, this corresponds to Thread.CurrentPrincipal.Identity at the start of the Http pipeline.
		/// </remarks>
		public IIdentity UserIdentity { get; set; }

		/// <summary>
		/// Contains device information associated with the current request;
		/// </summary>
		public DeviceInfo DeviceInfo { get; set; }

		/// <summary>
		/// Contains access condition details associated with the current request.
		/// </summary>
		public AccessConditions AccessConditions { get; set; }

		/// <summary>
		/// Contains farm details and information on how these are related.
		/// </summary>
		public FarmSetsContext FarmSetsContext { get; set; }

		/// <summary>
		/// Contains user preferences that have been set.
		/// </summary>
		public AccessPrefs AccessPrefs { get; set; }

		/// <summary>
		/// Contains all the allowed farms
		/// </summary>
		public List<Farm> AllowedFarms { get; set; }

		/// <summary>
		/// Contains all of the Gateways as readonly collection configured by the Store to which this resource/application belongs.
		/// </summary>
		/// <remarks>
		/// Gateways can be modified using the appropriate call in IHdxRoutingModifier.
		/// </remarks>
		public IReadOnlyList<GatewayData> ConfiguredGateways { get; set; }


		/// <summary>
		/// Contains the Gateway data applicable to the current request.
		/// </summary>
		/// <remarks>
		/// This will be null if there is no Gateway involved, otherwise this contains the data for the Gateway associated with this request - whether it is configured with the Store and is in
		/// <see cref="ConfiguredGateways">ConfiguredGateways</see> or whether it has been modified by a call in <see cref="IHdxRoutingModifier.ModifyGateway">IHdxRoutingModifier.ModifyGateway</see>.
		/// </remarks>
		public GatewayData RequestGateway { get;  set; }

		/// <summary>
		/// Contains the farm details provided in an HDX routing launch request
		/// </summary>
		public string HdxLaunchFarmName { get; set; }

		/// <summary>
		/// Contains the resourceId provided in an HDX routing launch request
		/// </summary>
		public string HdxLaunchResourceId { get; set; }

		/// <summary>
		/// Contains the server zone uid provided in an HDX routing launch request
		/// </summary>
		public string HdxLaunchServerZoneUid { get; set; }

		/// <summary>
		/// Contains the server zone name provided in an HDX routing launch request
		/// </summary>
		public string HdxLaunchServerZoneName { get; set; }

		/// <summary>
		/// Contains the server IP details provided in an HDX routing launch request
		/// </summary>
		public Address HdxLaunchOriginalServerAddress { get; set; }

		/// <summary>
		/// Indicates whether the request is a launch request
		/// </summary>
		public bool IsLaunchRequest { get; set; }

		/// <summary>
		/// Internal status to cache decrypted St. Not to be used by customization modules.
		/// </summary>
		internal dynamic InternalStatus { get; set; }

		/// <summary>
		/// Builds a multi-line text dump of the context for tracing. Most null sections print
		/// "null" or "None" in place of their values.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();

			sb.AppendLine("Resource SDK customisation, caller context");

			sb.Append("User: ");

			if (UserIdentity == null)
			{
				sb.AppendLine("null");
			}
			else
			{
				// The identity object is formatted too, so its ToString result, by default its
				// type name, appears in brackets.
				sb.AppendFormat("'{0}' Authenticated?:{1} [{2}]\r\n", UserIdentity.Name, UserIdentity.IsAuthenticated, UserIdentity);
			}

			if (DeviceInfo != null)
			{
				sb.AppendFormat("Device ClientName: {0}\r\n", DeviceInfo.ClientName);
				sb.AppendFormat("ClientAddr (detected): {0}\r\n", DeviceInfo.DetectedAddress);
				sb.AppendFormat("ClientAddr (supplied): {0}\r\n", DeviceInfo.SuppliedAddress);
				sb.AppendFormat("DeviceID: {0}\r\n", DeviceInfo.DeviceId);
				// The sizes are numbers, so an unset display prints as "[X: 0] [Y: 0]".
				sb.AppendFormat("Resolution: [X: {0}] [Y: {1}]\r\n", DeviceInfo.DisplayWidth, DeviceInfo.DisplayHeight);
			}
			else
			{
				// A null device still writes all five lines, so the dump keeps the same shape.
				sb.AppendLine("Device ClientName: null");
				sb.AppendLine("ClientAddr (detected): null");
				sb.AppendLine("ClientAddr (supplied): null");
				sb.AppendLine("DeviceID: null");
				sb.AppendLine("Resolution: undefined");
			}

			// This line is written even with no request, leaving an empty header list.
			sb.AppendLine("Headers: ");
			if (HttpContext != null && HttpContext.Request != null)
			{
				System.Collections.Specialized.NameValueCollection headers = HttpContext.Request.Headers;
				foreach (var key in headers.AllKeys)
				{
					// Each header gets one line. Its values are passed to ToArrayString with a tab
					// separator.
					sb.AppendFormat("  {0} -> {1}\r\n", key, headers.GetValues(key).ToArrayString("\t"));
				}
			}

			if (AccessConditions == null)
			{
				sb.AppendLine("Access Conditions: None");
			}
			else
			{
				sb.AppendLine("Access Conditions:");
				sb.AppendFormat("  Farm Name: {0}\r\n", AccessConditions.FarmName);
				sb.AppendFormat("  Conditions: {0}\r\n", AccessConditions.Conditions.ToArrayString(","));
			}

			sb.AppendFormat("Allowed Farms: {0}\r\n", AllowedFarms == null ? "None" : AllowedFarms.Select(f => f.Name).ToArrayString(","));

			// A context whose Farms list is null prints the same as having no farm context at all.
			if (FarmSetsContext == null || FarmSetsContext.Farms == null)
			{
				sb.AppendLine("Farms: None");
			}
			else
			{
				sb.AppendLine("Farms:");
				int index = 0;
				foreach (var farm in FarmSetsContext.Farms)
				{
					// Numbering starts at 1 because of the pre-increment.
					sb.AppendFormat("{0}  {1}\r\n", ++index, farm);
				}
			}

			sb.AppendFormat("RequestGateway: {0}\r\n", RequestGateway == null ? "None" : RequestGateway.Name);
			sb.Append("Configured gateways:");
			// In the None case the text stays on the same line. Only the listing case starts a new
			// line before the gateways.
			if (ConfiguredGateways.IsNullOrEmpty())
			{
				sb.AppendLine(" None");
			}
			else
			{
				sb.AppendLine();
				var index = 0;
				foreach (var gateway in ConfiguredGateways)
				{
					sb.AppendFormat("{0}  {1}\r\n", ++index, gateway);
				}
			}

			// Launch fields are printed only when set, so requests that are not launches omit
			// them. The zone fields are not part of the dump.
			if (HdxLaunchFarmName != null)
			{
				sb.AppendFormat("HdxLaunchFarmName: {0}\r\n", HdxLaunchFarmName);
			}
			if (HdxLaunchResourceId != null)
			{
				sb.AppendFormat("HdxLaunchResourceId: {0}\r\n", HdxLaunchResourceId);
			}
			if (HdxLaunchOriginalServerAddress != null)
			{
				sb.AppendFormat("HdxLaunchOriginalServerAddress: {0}\r\n", HdxLaunchOriginalServerAddress);
			}
			return sb.ToString();
		}
	}
}
