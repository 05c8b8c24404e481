using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.DazzleResources.Contract;

namespace Obrotro.DeliveryServices.Web.ResourceEnumeration
{
  /// <summary>
  /// View of one resource built by ResourceDtoConverter. Missing string fields are canonical empty
  /// strings, except ContentLocation, PreLaunchUrl and the desktop fields, which may be null.
  /// </summary>
  public class ResourceInfo
  {
    public string Id { get; internal set; }

    /// <summary>
    /// Gets a friendly name or title for the resource.
    /// The culture of the end user is taken into account if applicable.
    /// </summary>
    public string Title { get; internal set; }

    /// <summary>
    /// Gets a user-readable client-side folder structure for resources stored in
    /// folders or process groups.  The absolute path will not exceed 256 characters.
    /// Naming conventions in the path and length are implementation specific.
    /// This value may be empty for application models that do not support client folder organization.
    /// </summary>
    public string Path { get; internal set; }

    /// <summary>
    /// Gets a brief description of the resource.  The culture of the end user is
    /// taken into account if applicable.
    /// </summary>
    public string Summary { get; internal set; }

    /// <summary>
    /// Gets the type of the resource.  The type is the machine name for the application model.
    /// </summary>
    public string Type { get; internal set; }

    /// <summary>
    /// Gets or sets a url for the resource
    /// </summary>
    public string ResourceUrl { get; internal set; }

    /// <summary>
    /// Gets the identifier of a projection of the image associated with the resource.  The specific image
    /// that is projected from the application model's set of beacons is left as an implementation detail.
    /// </summary>
    public string IconId { get; internal set; }

    /// <summary>
    /// Gets the fully qualified url for the resource's IconId projection.
    /// </summary>
    public string IconUrl { get; internal set; }

    /// <summary>
    /// Gets the list of images available for this resource
    /// </summary>
    public List<ImageDataDto> Images { get; internal set; }

    /// <summary>
    /// Empty string when the reply carries no launch link.
    /// </summary>
    public string IcaLaunchUrl { get; internal set; }

    /// <summary>
    /// Public setter, unlike most members, so callers can fill it in after conversion. Copied into
    /// CachedResourceInfo.
    /// </summary>
    public string IcaLaunchRetryUrl { get; set; }

    public string SubscriptionUrl { get; internal set; }

    /// <summary>
    /// Null when the reply has no subscription status. When it is set, SubscriptionProperties is
    /// never null.
    /// </summary>
    public SubscriptionStatusDto? SubscriptionStatus { get; internal set; }

    public SubscriptionPropertiesDto SubscriptionProperties { get; internal set; }

    /// <summary>
    /// Keywords are strings that the user can type to find this resource (display in Web and Access Gateway).
    /// Keywords can be typed with a keyword action.  The resource will be returned with
    /// the resources found by the keyword enumeration.
    /// </summary>
    public List<string> Keywords { get; internal set; }

    /// <summary>
    /// Properties are key-value pairs (display in Web and Access Gateway)
    /// </summary>
    public List<PropertyDto> Properties { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether the resource is currently enabled.  By default, a resource is enabled.
    /// Disabled resources are not returned when subscribing to all resources.  A disabled resource is
    /// included in the result set when subscribing to specific resources.  A resource can be disabled
    /// during subscription if 1) the resource is a special resource that displays as unavailable, 2) the
    /// user is required to respond to an approval request, 3) policy causes this resource to be disabled,
    /// or 4) Health monitoring reports this resource as unavailable and the resource is configurable.
    /// </summary>
    public bool Enabled { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether the user should be alerted to an important change in this
    /// resource's status (display in Web and Access Gateway).  To avoid overwhelming the user,
    /// Store Service will return one resource with this flag set to true.  This may change in a 
    /// future release of Obrotro Receiver.  Store Service applies precedence rules to the flag if
    /// more than one resource has the flag set to true.
    /// </summary>
    public bool Recommended { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether this resource is an application or desktop that the user cannot
    /// use immediately (display in Web and Access Gateway).  The server application or desktop is considered
    /// "read-only" to the user.  The Receiver user interface will enable only the close button and
    /// display text indicating that the user is not expected to interact with the resource.
    /// </summary>
    public bool RequiresWorkFlow { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether this resource requires a VPN tunnel.  The Access Gateway plug-in
    /// may change the behavior of the Receiver user interface based on the value of this flag.  The user may
    /// or may not have established a VPN tunnel at any given time.
    /// </summary>
    public bool RequiresVpn { get; internal set; }

    /// <summary>
    /// Gets the fully qualified url to call to shutdown servers for a multiload desktop
    /// </summary>
    public string MachinePowerOffUrl { get; internal set; }

    /// <summary>
    /// Gets the fully qualified url to call prior to launch of a multiload desktop
    /// </summary>
    public string PreLaunchUrl { get; internal set; }

    /// <summary>
    /// Gets the client types which the resource supports (only For obrotro corporate use)
    /// </summary>
    public List<string> ClientTypes { get; internal set; }

    /// <summary>
    /// Gets the content location for the document.
    /// </summary>
    public string ContentLocation { get; internal set; }

    /// <summary>
    /// Gets the fully qualified url used to redeem a generated ticket.
    /// </summary>
    public string TicketedContentUrl { get; set; }

        /// <summary>
        /// Gets the assigment type of this resource.  May be null if this is not a desktop.
        /// </summary>
        public string DesktopAssignmentType { get; internal set; }

        /// <summary>
        /// Hostname of the desktop.  May be outdated if the desktop has been assigned to the user but this value has
        /// not been updated within the store.  May be null if this is not a desktop.
        /// </summary>
        public string DesktopHostname { get; internal set; }

        /// <summary>
        /// Gets the fully qualified url to call assign this desktop to the user. May be null if this is not a desktop.
        /// </summary>
        public string AssignDesktopUrl { get; internal set; }

        /// <summary>
        /// Gets the Publisher name of the resource
        /// </summary>
        public string PublisherName { get; internal set; }

        /// <summary>
        /// Gets the FileType associations that the application(desktop) support.
        /// </summary>
        public List<FileTypeDto> FileTypes { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this resource is Mandatory. A Mandatory resource will be automatically subscribed 
        /// during initial ResourcesEnumeration
        /// </summary>
        public bool Mandatory { get; internal set; }

    /// <summary>
    /// True only for a type ending in ".Document" that also has a content location. Type is never
    /// null after conversion, but a hand-built instance with a null Type would throw here.
    /// </summary>
    public bool IsDocument
    {
      get { return Type.EndsWith(".Document") && !string.IsNullOrEmpty(ContentLocation); }
    }

    /// <summary>
    /// Exact, case-sensitive match on the type string. Keep it identical to
    /// CachedResourceInfo.IsDesktop.
    /// </summary>
    public bool IsDesktop
    {
      get { return Type == "Obrotro.MPS.Desktop"; }
    }

    /// <summary>
    /// Copies only the fields the cached form keeps. Strings are shared, not cloned. A new property
    /// that must survive caching has to be added both here and in CachedResourceInfo.
    /// </summary>
    public CachedResourceInfo ToCachedResourceInfo()
    {
      return new CachedResourceInfo
      {
        Id = Id,
        Title = Title,
        IcaLaunchUrl = IcaLaunchUrl,
        IcaLaunchRetryUrl = IcaLaunchRetryUrl,
        ResourceUrl = ResourceUrl,
        SubscriptionUrl = SubscriptionUrl,
        MachinePowerOffUrl = MachinePowerOffUrl,
        PreLaunchUrl = PreLaunchUrl,
        TicketedContentUrl = TicketedContentUrl,
        DesktopAssignmentType = DesktopAssignmentType,
        DesktopHostname = DesktopHostname,
        AssignDesktopUrl = AssignDesktopUrl,
        ContentLocation = ContentLocation,
        Type = Type
      };
    }
  }
}
