using com.obrotro.wing.types;

namespace com.obrotro.wing.core {
	public interface IICARoutingCustomizer {

		/// Determines whether we should use the alternateAddress on the resource
		/// 
		/// @param alternateAddress
		/// @return
		bool ModifyAlternateAddress(bool alternateAddress);

		/// Gives the plugin am opportunity to modify the ICA address before it is
		/// wrapped in the feed.
		/// 
		/// @param originalIcaAddress
		/// @return
		ServiceAddress ModifyIcaAddress(ServiceAddress originalIcaAddress);

		/// Gives the plugin am opportunity to modify the CGP address before it is
		/// wrapped in the feed.
		/// 
		/// @param originalCgpAddress
		/// @return
		ServiceAddress ModifyCgpAddress(ServiceAddress originalCgpAddress);

		/// Gives the plugin the opportunity to override the gateway used for this
		/// resource.
		/// 
		/// When this method is called the 'consideredGateway' property in the
		/// GatewayState parameter holds the currently selected gateway. This can be
		/// used by plugins which want to base their decision on the directionality
		/// and/or ID of this gateway.
		/// 
		/// To leave the selected gateway as-is, simply return the parameter passed
		/// in, consideredGateway.
		/// 
		/// @param gateway
		/// Details of the ICA gateway that will be used to access the
		/// resource (if any gateway is required).
		/// @return An implementation of the Gateway interface, likely the same one
		/// passed in, although if you wish to use an an alternative gateway,
		/// feel free to provide the appropriate instance here.
		GatewayState ModifyGateway(GatewayState gateway);

		/// Record the original ICA address if any translation has been done by a
		/// well-known DNS server.
		/// 
		/// @param originalIcaAddress
		void RecordOriginalIcaAddress(ServiceAddress originalIcaAddress);

		/// Record the name of the zone that is declared on a CNAME TXT record for
		/// the original ICA address if any translation has been done by a well-
		/// known DNS server.
		/// 
		/// @param zoneName
		void RecordZone(string zoneUid, string zoneName);
	}
}
