using System.Globalization;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces
{
    /// <summary>
    /// Represents an interface that specifies the retrieval of resource strings.
    /// </summary>
    /// <remarks>This interface is used by third party authentication extenions.</remarks>
    public interface IAuthenticationLocalizer
    {
        /// <summary>
        /// Gets the resource based on the string key and culture info provided.
        /// </summary>
        /// <param name="key">The resource string key.</param>
        /// <param name="cultureInfo">The resource culture attributes.</param>
        /// <returns>The localized resource string.</returns>
        string GetResource(string key, CultureInfo cultureInfo);
    }
}
