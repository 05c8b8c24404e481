using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Collections.Generic;


namespace Obrotro.StoreFront.Model.ReceiverForWeb
{

    /// <summary>
    /// Identifies the server (WebReceiver) settings for the authentication services.
    ///  <example>
    ///     <authenticationmethods>
    ///        <location>https://storefront.example/Obrotro/StoreWeb/Authentication/SF2Auths.aspx</location>
    ///        <method>integratedwindows</method>
    ///        <method>explicitforms</method>
    ///        <tokenlifetime>PT43200S</tokenlifetime>
    ///      </ authenticationmethod>
    ///  </example>
    /// </summary>
    public class AuthenticationMethods : IConfigObject
    {
        /// <summary>
        /// Defines the location (URL) where Receiver can get end user authentication services.
        /// </summary>
        public string LocationUrl { get; internal set; }

        /// <summary>
        /// Defines the TokenLifetime for SAML assertions.
        /// </summary>
        public TimeSpan TokenLifeTime { get; set; }

        /// <summary>
        /// Further subdivides the authentication services into discrete methods with their own user interface and configuration requirements.
        /// For example: integratedwindows, certificate authentication, explicit forms authentication, pass-through authentication, 
        /// Obrotro smart card, and cedential wallet.
        /// </summary>
        public List<string> Methods { get; private set; }

        /// <summary>
        /// Starts with an empty method list, so Methods is never null after construction.
        /// </summary>
        public AuthenticationMethods()
        {
            this.Methods = new List<string>();
        }

        /// <summary>
        /// Clone gives the copy its own method list, so adding or removing a method on either
        /// object leaves the other unchanged.
        /// </summary>
        public AuthenticationMethods Clone()
        {
            return new AuthenticationMethods
                       {
                           LocationUrl = this.LocationUrl,
                           Methods = new List<string>(this.Methods),
                           TokenLifeTime = TokenLifeTime
                       };
        }
    }
}
