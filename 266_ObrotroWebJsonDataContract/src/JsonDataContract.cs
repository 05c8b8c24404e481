using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

namespace Obrotro.Web.JsonDataContract
{
    #region Json return values

    /// <summary>
    /// Json object that encapsulates the list of resources returned
    /// </summary>
    [DataContract]
    public class JsonEnumerationDto
    {
        /// <summary>
        /// Whether this store can be unauthenticated
        /// </summary>
        [DataMember(Name = "isUnauthenticatedStore")]
        public bool IsUnauthenticatedStore = false;

        /// <summary>
        /// TRUE if subscription is enabled.
        /// This allows clients to know whether subscription is enabled on the server.
        /// </summary>
        [DataMember(Name = "isSubscriptionEnabled")]
        public bool IsSubscriptionEnabled = false;

        /// <summary>
        /// Resources returned. This has to be initialized as default
        /// or else the json object might not have this resources field at all.
        /// </summary>
        [DataMember(Name = "resources")]
        public List<JsonResourceDto> Resources = new List<JsonResourceDto>();

        /// <summary>
        /// List of app bundles in the store
        /// </summary>
        [DataMember(Name = "bundles", EmitDefaultValue = false)]
        public List<JsonAppBundle> Bundles;
    }

    /// <summary>
    /// Json object that encapsulates the data for a single resource
    /// </summary>
    [DataContract]
    public class JsonResourceDto
    {
        /// <summary>
        /// Unique ID of the resource
        /// </summary>
        [DataMember(Name = "id")]
        public string Id;

        /// <summary>
        /// Name of the resource
        /// </summary>
        [DataMember(Name = "name")]
        public string Name;

        /// <summary>
        /// Description of the resource
        /// </summary>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description;

        /// <summary>
        /// True if the app is recommended, false otherwise
        /// </summary>
        [DataMember(Name = "recommended", EmitDefaultValue = false)]
        public bool Recommended;

        /// <summary>
        /// Unique path of the resource. Appended to the base url for the store extracted from the configuration.
        /// </summary>
        [DataMember(Name = "path")]
        public string Path;

        /// <summary>
        /// Whether this resource is disabled
        /// </summary>
        [DataMember(Name = "disabled", EmitDefaultValue = false)]
        public bool Disabled;

        /// <summary>
        /// Url of the icon for this resource
        /// </summary>
        [DataMember(Name="iconurl")]
        public string IconUrl;

        /// <summary>
        /// Url of the launch file for this resource
        /// </summary>
        [DataMember(Name ="launchurl")]
        public string LaunchUrl;

        /// <summary>
        /// Url where status can be queried after launch for this resource
        /// </summary>
        [DataMember(Name ="launchstatusurl")]
        public string LaunchStatusUrl;

        /// <summary>
        /// Url to power off this resource if it is a desktop
        /// </summary>
        [DataMember(Name="poweroffurl", EmitDefaultValue=false)]
        public string PowerOffUrl;

        /// <summary>
        /// Content location for this resource
        /// </summary>
        [DataMember(Name = "content", EmitDefaultValue = false)]
        public string ContentLocation;

        /// <summary>
        /// Is this resource a desktop?
        /// </summary>
        [DataMember(Name ="isdesktop", EmitDefaultValue = false)]
        public bool IsDesktop;

        /// <summary>
        /// Subscription url for this resource
        /// </summary>
        [DataMember(Name = "subscriptionurl", EmitDefaultValue = false)]
        public string SubscriptionUrl;

        /// <summary>
        /// Keywords in this resource
        /// </summary>
        [DataMember(Name = "keywords", EmitDefaultValue = false)]
        public string[] Keywords;

        /// <summary>
        /// Client types supported for this resource
        /// </summary>
        [DataMember(Name = "clienttypes")]
        public string[] ClientTypes;

        /// <summary>
        /// Subscription status for this resource
        /// </summary>
        [DataMember(Name = "subscriptionstatus", EmitDefaultValue = false)]
        public string SubscriptionStatus;

        /// <summary>
        /// Position of this resource
        /// </summary>
        [DataMember(Name = "position", EmitDefaultValue = false)]
        public string Position;

        /// <summary>
        /// Does this resource require secure gateway and work flows?
        /// </summary>
        [DataMember(Name="requiresworkflow", EmitDefaultValue = false)]
        public bool RequiresWorkFlow;

        /// <summary>
        /// Does this resource require a VPN?
        /// </summary>
        [DataMember(Name = "requiresvpn", EmitDefaultValue = false)]
        public bool RequiresVpn;

        /// <summary>
        /// The url for prelaunch info, if required for this resource
        /// </summary>
        [DataMember(Name = "prelaunchurl", EmitDefaultValue = false)]
        public string PreLaunchUrl;

        /// <summary>
        /// Assignment type for the desktop
        /// </summary>
        [DataMember(Name = "desktopassignmenttype", EmitDefaultValue = false)]
        public string DesktopAssignmentType;

        /// <summary>
        /// Name of the assigned VDI VM
        /// </summary>
        [DataMember(Name = "desktophostname", EmitDefaultValue = false)]
        public string DesktopHostName;

        /// <summary>
        /// Desktop assignment url for this resource
        /// </summary>
        [DataMember(Name = "assigndesktopurl", EmitDefaultValue = false)]
        public string AssignDesktopUrl;

        /// <summary>
        /// Shortcut validation url for this resource
        /// </summary>
        [DataMember(Name = "shortcutvalidationurl", EmitDefaultValue = false)]
        public string ShortcutValidationUrl;

        /// <summary>
        /// Shortcut url for this resource
        /// </summary>
        [DataMember(Name = "shortcuturl", EmitDefaultValue = false)]
        public string ShortcutUrl;

        /// <summary>
        /// Type of resource
        /// </summary>
        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type;

        /// <summary>
        /// Publisher name of this resource
        /// </summary>
        [DataMember(Name = "publishername", EmitDefaultValue = false)]
        public string PublisherName;

        /// <summary>
        /// Images available for this resource, if any
        /// </summary>
        [DataMember(Name = "images", EmitDefaultValue = false)]
        public List<JsonImageDto> Images;

        /// <summary>
        /// Properties of this resource, if any
        /// </summary>
        [DataMember(Name = "properties", EmitDefaultValue = false)]
        public List<JsonPropertyDto> Properties;

        /// <summary>
        /// Subscription properties of this object, if any
        /// </summary>
        [DataMember(Name = "subscriptionproperties", EmitDefaultValue = false)]
        public List<JsonPropertyDto> SubscriptionProperties;

        /// <summary>
        /// File types supported by this resource
        /// </summary>
        [DataMember(Name = "playsfiletypes", EmitDefaultValue = false)]
        public List<JsonFileTypeDto> FileTypes;

        /// <summary>
        /// TRUE if this is a mandatory resource
        /// </summary>
        [DataMember(Name = "mandatory", EmitDefaultValue = false)]
        public bool Mandatory;
    }

    /// <summary>
    /// Json representation of the image in the resource
    /// </summary>
    [DataContract]
    public class JsonImageDto
    {
        /// <summary>
        /// Size of the image
        /// </summary>
        [DataMember(Name = "size")]
        public int Size;

        /// <summary>
        /// Bit depth of the image
        /// </summary>
        [DataMember(Name = "depth")]
        public int Depth;
    }

    /// <summary>
    /// Json object that encapsulates a property
    /// </summary>
    [DataContract]
    public class JsonPropertyDto
    {
        /// <summary>
        /// Name of the property
        /// </summary>
        [DataMember(Name = "name")]
        public string Name;

        /// <summary>
        /// Values for the property
        /// </summary>
        [DataMember(Name = "values", EmitDefaultValue = false)]
        public List<string> Values;
    }

    /// <summary>
    /// Json object that encapsulates the file type that can be played back on the resource
    /// </summary>
    [DataContract]
    public class JsonFileTypeDto
    {
        /// <summary>
        /// Unique name of this file type
        /// </summary>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name;

        /// <summary>
        /// Description of this file type, if any
        /// </summary>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description;

        /// <summary>
        /// Comman line parameters needed to playback this file type on this resource, if any
        /// </summary>
        [DataMember(Name = "parameters", EmitDefaultValue = false)]
        public string Parameters;

        /// <summary>
        /// File extensions for this file type
        /// </summary>
        [DataMember(Name = "fileextensions", EmitDefaultValue = false)]
        public List<string> FileExtensions;

        /// <summary>
        /// Mime types for this file type, if any
        /// </summary>
        [DataMember(Name = "mimetypes", EmitDefaultValue = false)]
        public List<string> MimeTypes;

        /// <summary>
        /// True if this is the default for this resource
        /// </summary>
        [DataMember(Name = "isdefault", EmitDefaultValue = false)]
        public bool IsDefault;
    }

    /// <summary>
    /// Json object that encapsulates the launch status
    /// </summary>
    [DataContract]
    public class JsonLaunchStatusDto
    {
        /// <summary>
        /// Status of the launch
        /// </summary>
        [DataMember(Name = "status")]
        public string Status;

        /// <summary>
        /// Url to SFStart.aspx used to fetch the ICA file if status==success
        /// </summary>
        [DataMember(Name = "fileFetchUrl")]
        public string FileFetchUrl;

        /// <summary>
        /// Client launch ticket to be sent(url encoded) post the request - in the open-ica.aspx calls. If this is >1000 chars, DataContractJsonSerializer .NET 3.5 can’t serialize this.
        /// </summary>
        [DataMember(Name = "fileFetchTicket", EmitDefaultValue = false)]
        public string FileFetchTicket;

        /// <summary>
        /// STA ticket for this launch
        /// </summary>
        [DataMember(Name = "fileFetchStaTicket", EmitDefaultValue = false)]
        public string FileFetchStaTicket;

        /// <summary>
        /// Suggested poll timeout for server status polling, in seconds
        /// </summary>
        [DataMember(Name = "pollTimeout", EmitDefaultValue = false)]
        public int PollTimeout;

        /// <summary>
        /// Error message for display if launch status is 'failed'
        /// </summary>
        [DataMember(Name = "errorId", EmitDefaultValue = false)]
        public string ErrorId;

        /// <summary>
        /// Flag which indicates to clients to ask users to restart "Obrotro Connection Manager" application if there is any mismatch between client and server launch protocol version information.
        /// Valid when "_clientLaunchProtocolEnabled = true". Default value = false
        /// </summary>
        [DataMember(Name = "suggestRestart", EmitDefaultValue = false)]
        public bool SuggestRestart;

        /// <summary>
        /// Xen App launch protocol version on the server
        /// Must exist when "_clientLaunchProtocolEnabled = true"
        /// </summary>
        [DataMember(Name = "serverProtocolVersion", EmitDefaultValue = false)]
        public string ServerProtocolVersion { get;  set;}
    }

    /// <summary>
    /// Json object that encapsulates the subscription status
    /// </summary>
    [DataContract]
    public class JsonSubscriptionStatusDto
    {
        /// <summary>
        /// Status of the subscription request
        /// </summary>
        [DataMember(Name="status")]
        public string Status;
    }

    /// <summary>
    /// Json object that encapsulates the power off status
    /// </summary>
    [DataContract]
    public class JsonPowerOffStatusDto
    {
        /// <summary>
        /// Status of the power off request
        /// </summary>
        [DataMember(Name="status")]
        public string Status;

        /// <summary>
        /// Error message for display if power off failed
        /// </summary>
        [DataMember(Name="errorId", EmitDefaultValue=false)]
        public string ErrorId;
    }

    /// <summary>
    /// Json object that encapsulates the desktop assignment status
    /// </summary>
    [DataContract]
    public class JsonAssignDesktopStatusDto
    {
        /// <summary>
        /// Status of the desktop assignment request
        /// </summary>
        [DataMember(Name="status")]
        public string Status;

        /// <summary>
        /// Name of the assigned host
        /// </summary>
        [DataMember(Name="hostName", EmitDefaultValue=false)]
        public string HostName;

        /// <summary>
        /// Assignment type
        /// </summary>
        [DataMember(Name="assignmentType", EmitDefaultValue=false)]
        public string AssignmentType;

        /// <summary>
        /// Url for desktop assignment
        /// </summary>
        [DataMember(Name="assignmentUrl", EmitDefaultValue=false)]
        public string AssignmentUrl;

        /// <summary>
        /// Error message for display if assignment failed
        /// </summary>
        [DataMember(Name="errorId", EmitDefaultValue=false)]
        public string ErrorId;
    }

    /// <summary>
    /// Json object that encapsulates prelaunch url
    /// </summary>
    [DataContract]
    public class JsonPrelaunchStatusDto
    {
        /// <summary>
        /// Prelaunch status
        /// </summary>
        [DataMember(Name="status")]
        public string Status;

        /// <summary>
        /// Url for prelaunch info
        /// </summary>
        [DataMember(Name="url")]
        public string Url;
    }

    /// <summary>
    /// Json object that encapsulates the validateappshortcut status
    /// </summary>
    [DataContract]
    public class JsonValidateAppShortcutStatusDto
    {
        /// <summary>
        /// Status shortcut validation request
        /// </summary>
        [DataMember(Name="status")]
        public string Status;
    }

    /// <summary>
    /// Json object that encapsulates app bundle information
    /// </summary>
    [DataContract]
    public class JsonAppBundle
    {
        /// <summary>
        /// Title of the bundle
        /// </summary>
        [DataMember(Name = "title", EmitDefaultValue = false)]
        public string Title;

        /// <summary>
        /// Description of the bundle
        /// </summary>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description;

        /// <summary>
        /// TileId of the icon associated with the bundle
        /// </summary>
        [DataMember(Name = "tileid", EmitDefaultValue = false)]
        public string TileId;

        /// <summary>
        /// List of appnames(published app names) that are part of the bundle
        /// </summary>
        [DataMember(Name = "appnames", EmitDefaultValue = false)]
        public List<string> AppNames;

        /// <summary>
        /// List of keywords by which the users can search the bundle
        /// </summary>
        [DataMember(Name = "keywords", EmitDefaultValue = false)]
        public List<string> Keywords;

        /// <summary>
        /// List of categories 
        /// </summary>
        [DataMember(Name = "categories", EmitDefaultValue = false)]
        public List<string> Categories;
    }

    #endregion

    /// <summary>
    /// Class that implements the <see cref="IComparer{T}"/> interface
    /// to be used for sorting resource objects based on the name.
    /// </summary>
    public class ResourceDataComparer : IComparer<JsonResourceDto>
    {
        /// <summary>
        /// Sort using the DTO compare methods
        /// </summary>
        public int Compare(JsonResourceDto x, JsonResourceDto y)
        {
            // If the name is the same...
            if (x.Name.CompareTo(y.Name) == 0)
            {
                // Hosted Shared Desktop resources have duplicate names but different
                // Desktop host names. Since we use the name for matching in the user
                // subscription service, we need to sort by the desktop host names
                // when the resource names are the same.
                if (!string.IsNullOrEmpty(x.DesktopHostName) &&
                    !string.IsNullOrEmpty(y.DesktopHostName))
                {
                    return x.DesktopHostName.CompareTo(y.DesktopHostName);
                }
                
                // Hosted Applications may also have duplicate published names but different
                // ids.
                if (!string.IsNullOrEmpty(x.Id) && !string.IsNullOrEmpty(y.Id))
                {
                    // Reached only when names match and at least one host name is missing;
                    // published applications can share a name and differ only by id. If either id
                    // is null or empty too, control falls through to the name comparison below,
                    // which returns zero because the names are equal. This makes the ordering
                    // among such entries depend on the sort algorithm, and List.Sort is not
                    // stable, so their order can change between runs. The checks run in a fixed
                    // order, host name first and id second, so an entry pair that has both host
                    // names and ids is always ordered by host name, and the ids only break ties
                    // between entries with the same name where a host name is absent on at least
                    // one side. Changing the order of these two checks would change how desktops
                    // and applications that share a name are arranged, and anything that relies on
                    // matching resources by name against the subscription data could then see a
                    // different pairing.
                    return x.Id.CompareTo(y.Id);
                }
            }

            // Default comparison - just use the name
            return x.Name.CompareTo(y.Name);
        }
    }
}
