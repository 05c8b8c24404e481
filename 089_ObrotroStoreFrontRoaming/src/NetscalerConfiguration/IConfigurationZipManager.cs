using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration
{
    /// <summary>
    /// Manages zipping and unzipping
    /// </summary>
    public interface IConfigurationZipManager
    {
        /// <summary>
        /// Zips a file
        /// </summary>
        /// <param name="zipFilePath">The path of the file</param>
        /// <param name="targetFolder">Target folder for the zip file</param>
        void Zip(string zipFilePath, string targetFolder);

        /// <summary>
        /// Unzips a file
        /// </summary>
        /// <param name="zipFilePath">The path of the zip file</param>
        /// <param name="targetFolder">Target folder for the unzipped content</param>
        void Upzip(string zipFilePath, string targetFolder);
    }

    /// <summary>
    /// Interface to resolve the Gateway Url
    /// </summary>
    public interface IRequestGatewayUrl
    {
        /// <summary>
        /// Makes a request to the specified gateway Url and gets the response 
        /// </summary>
        /// <param name="gatewayUrl">The Gateway url to call</param>
        /// <returns>CallbackLookupResult</returns>
        CallbackLookupResult TryResolveGatewayUrl(string gatewayUrl);
    }

    /// <summary>
    /// Interface to resolve the Sta Url
    /// </summary>
    public interface IRequestSta
    {
        /// <summary>
        /// Makes a request to the specified STA Url and gets the response expecting the returned host to match the authority.
        /// </summary>
        /// <param name="staUrl">The sta url to call</param>
        /// <param name="expectedAuthority">The expected hostname for the response</param>
        /// <returns>StaValidationStatus</returns>
        StaValidationStatus TryResolveStaUrl(string staUrl, string expectedAuthority);
    }
}
