using System.Collections.Generic;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace com.obrotro.wing.webpn {
	/// Abstraction for anything that can have ICA information.
	/// i.e: Applications, Desktops, Sessions, Documents
	public interface ResourceInfo : Displayable {

		/// Gets a simple string identifier that is unique to the farm and resource type for that ID.
		/// This ID can be valid for all sessions by a user or single sessions by a user.
		/// @return the identifier of the resource
		/// @since 1.4.0
		string Id{get;}

		/// Gets the string description of the ResourceInfo, *may* be null.
		/// @returns Description of the Application, *may* be null.
		string Description {get;}

		/// Gets the Icon for the Application, may be null if no icon is found
		/// @return Icon
		Icon Icon {get;}

		/// <summary>
		/// Several icon images of a resource, each described by the matching entry in
		/// MultiImageIconInfo.
		/// </summary>
		List<Icon> MultiImageIcon {get;}

		List<IconType> MultiImageIconInfo {get;}

		/// <summary>
		/// Hash of the full icon data, used to tell whether that data has changed.
		/// </summary>
		string FullIconHash{get;}

		IcoData FullIconData{get;}

		/// Gets the default "best-case" access method according to what the server determines
		/// is the client best capable of, defaults to lower display on Server-OS
		/// @return default access method enum type
		AccessMethod DefaultAccessMethod {get;}

		/// Gets the maximum amount of access methods this resource can be accessed as
		/// @return access methods available, else empty set
		List<AccessMethod> AvailableAccessMethods {get;}

		/// Determine if the access method can be applied to this resource    
		/// @param method the access method your checking to see if the resource can be accessible through
		/// @return true or false whether the resource is accessible through given method
		/// @since 1.6.0
		bool IsAccessMethodAvailable(AccessMethod method);

		bool IsEnabled {
			get;
		}

		/// Gets the value of the named attribute
		string GetAttribute(string name);
		/// <summary>
		/// Every value of a multi-valued attribute, while GetAttribute gives a single value.
		/// </summary>
		List<string> GetAttributeValues(string name);

		/// Gets the name of the source this ResourceInfo item is a part of.
		/// @return the name as configure with the Stores controller for the listing.
		/// @since 3.0
		string NameOfSource{get;}

		/// Does a particular resource have any client hosted apps? this is used
		/// by the AUI to allow apps that have embedded client side applications
		/// that the user can start locally as well as in a session.
		/// @return
		bool? HasClientHostedApps{get;}

		/// Does the launch URL for a resource want to use RTW or not. This allows
		/// simple control of whether we use the AUI for local apps.
		/// @since 4.2.0
		/// @return
		bool? UseRTWIMode{get;}

    	/// @return Boolean indicating whether the resource requires a connection bar or no connection bar
    	/// @since 4.3.0
    	bool? UseConnectionBar{get;}
	}
}
