namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL
{
    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;

    /// <summary>
    /// Interface for Explict Common
    /// </summary>
    public interface IExplicitCommonBL
    {
        /// <summary>
        /// Gets the Explicit Common Data Model
        /// </summary>
        ExplicitCommonModel DataModel { get; }

        /// <summary>
        /// Gets the Explicit Common data model from the backend store only when the data doesn't exist locally
        /// </summary>
        /// <param name="iisSiteDetails">Iis Site Details</param>
        /// <returns>Returns the Explicit Common data model</returns>
        ExplicitCommonModel GetExplicitDataModel(IISSiteDetails iisSiteDetails);

        /// <summary>
        /// Gets refreshed Explicit Common data model from the backend store
        /// </summary>
        /// <param name="iisSiteDetails">Iis Site Details</param>
        /// <returns>Returns the Explicit Common data model</returns>
        ExplicitCommonModel RefreshExplicitDataModel(IISSiteDetails iisSiteDetails);

        /// <summary>
        /// Invalidates the Explicit Common data model
        /// </summary>
        void InvalidateDataModel();

        /// <summary>
        /// Updates Password Options data in back end
        /// </summary>
        /// <param name="iisSiteDetails">IIS Site details</param>
        /// <param name="authenticationPasswordOptions">Authentication Password Options</param>
        void UpdatePasswordOptions(IISSiteDetails iisSiteDetails, PasswordOptions authenticationPasswordOptions);

        /// <summary>
        /// Updates Domain Options in back end.
        /// </summary>
        /// <param name="iisSiteDetails">IIS Site details</param>
        /// <param name="domains">List of domains</param>
        /// <param name="defaultDomain">Default domain to be used.</param>
        /// <param name="showDomainField">True to show domain on logon page</param>
        void UpdateDomains(IISSiteDetails iisSiteDetails, System.Collections.Generic.List<string> domains, string defaultDomain, bool showDomainField);
    }
}
