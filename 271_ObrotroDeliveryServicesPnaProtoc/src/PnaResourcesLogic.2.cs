using System;
using System.Security.Cryptography.X509Certificates;

using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;


namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>Key-value-pair of data sent to the ICA client as a key-value pair token.</summary>
    public struct PnaLaunchDirectives
    {
        /// <summary>
        /// Directives and ContentType stay null until assigned, since this is a struct whose
        /// default fields are null.
        /// </summary>
        public string Directives;
        public string ContentType;
    }

    /// <summary>
    /// API for verification of unmodified data.
    /// </summary>
    public interface IAccessConditionsSigningVerifier
    {
        /// <summary>
        /// Verify that the specified data has not been changed.
        /// </summary>
        /// <param name="headerFarmName">Farm name received in the http header</param>
        /// <param name="headerConditions">Array of 0-8 conditions values received from headers</param>
        /// <param name="headerTimeStamp">Java time stamp (millisec) passed from client</param>
        /// <param name="headerSignedData">The data to verify</param>
        /// <param name="verifyingCertificate">Certificate to use for verification</param>
        /// <param name="requestValiditySeconds">Amount of time the request is valid, in seconds.</param>
        /// <param name="timestamp">Time when the verification occurs.</param>
        void VerifyData(string headerFarmName, string[] headerConditions, string headerTimeStamp, string headerSignedData,
            X509Certificate2 verifyingCertificate, int requestValiditySeconds, DateTimeOffset timestamp);
    }

    /// <summary>
    /// API for getting the User's details (FQDN etc.)
    /// Used by PNA API.
    /// </summary>
    public interface ITokenUserStringProvider
    {
        /// <summary>
        /// Get the User's info.
        /// </summary>
        /// <param name="token">WING token used to get the user data</param>
        UserData GetUserData(WingAccessToken token);
    }
}
