using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model
{
  /// <summary>
  /// Web services operations.
  /// </summary>
  public interface IStoreFrontWebService : IConfigBasedFeature
  {
    /// <summary>
    /// Site the Web service is running from.
    /// </summary>
    long SiteId { get; }
    /// <summary>
    /// The virtual path on the server to the base of the web application.
    /// </summary>
    string VirtualPath { get; }
    /// <summary>
    /// Physical path on the server to the application. May use substitution variables.
    /// </summary>
    string PhysicalPath { get; }
    /// <summary>
    /// A friendly name for the application.
    /// </summary>
    string FriendlyName { get; }
    /// <summary>
    /// The last segment of the application path, used for auto-registration.
    /// </summary>
    string Name { get; }
    /// <summary>
    /// Gets the routing object.
    /// </summary>
    Routing Routing { get; set; }
	/// <summary>
	/// Gets the certificates object.
	/// </summary>
	Certificates Certificates { get; set; }

	/// <summary>
	/// Gets the TokenManagers object.
	/// </summary>
	TokenManagers TokenManagers { get; set; }

    /// <summary>
    /// The hosting IIS web application. It has only a getter, whereas Routing, Certificates,
    /// TokenManagers and Hmacs can be replaced by callers. Replacing those objects does not change
    /// this reference.
    /// </summary>
    IWebApplication WebApplication { get; }
    /// <summary>
    /// Gets the hmac collection.
    /// </summary>
    Hmacs Hmacs { get; set; }
  }
}
