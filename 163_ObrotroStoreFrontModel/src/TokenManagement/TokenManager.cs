using System.Collections.Generic;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;

namespace Obrotro.StoreFront.Model.TokenManagement
{
    /// <summary>
    /// Id is required at construction. The three child collections start empty, so none of them is
    /// null.
    /// </summary>
    public class TokenManager : IConfigObject
    {
        #region Properties
        // Two Start Configurations
        public string DisplayName { get; set; }
        public string Id { get; set; }

        public TrustedIssuers TrustedIssuers { get; set; }
        public RelyingParties RelyingParties { get; set; }
        public Audiences AllowedAudiences { get; set; }
        #endregion


        public TokenManager(string id)
        {
            RelyingParties = new RelyingParties();
            TrustedIssuers = new TrustedIssuers();
            AllowedAudiences = new Audiences();
            Id = id;
        }
        #region Cloneable
        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public TokenManager Clone()
        {
            // Every child collection is deep cloned. Setting Id again here has no effect beyond
            // what the constructor already did.
            var clone = new TokenManager(Id)
            {
                DisplayName = DisplayName,
                Id = Id,
                AllowedAudiences = AllowedAudiences.Clone(),
                TrustedIssuers = TrustedIssuers.Clone(),
                RelyingParties = RelyingParties.Clone()
            };

            return clone;
        }
        #endregion

        public override string ToString()
        {
            // Returns null when no display name has been set.
            return DisplayName;
        }
    }

    public class TokenManagers : List<TokenManager>, IConfigObject
    {
        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public TokenManagers Clone()
        {
            // Builds a deep copy, cloning each token manager in list order.
            var clonedServices = new TokenManagers();

            ForEach(serv => clonedServices.Add(serv.Clone()));

            return clonedServices;
        }

    }

    public class TrustedIssuer : IConfigObject
    {
        // Two Start Configurations
        public string Name { get; set; }
        public string Id { get; set; }

        public string Url { get; set; }
        public string VerifyId { get; set; }

        /// <summary>
        /// Url starts as an empty string rather than null.
        /// </summary>
        public TrustedIssuer(string id)
        {
            Id = id;
            Url = String.Empty;
        }

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public TrustedIssuer Clone()
        {
            return new TrustedIssuer(Id)
            {
                Name = Name,
                Url = Url,
                VerifyId = VerifyId
            };
        }

        public override string ToString()
        {
            // The value is used as the format string, so braces in Name or Id cause a
            // FormatException.
            return string.Format(Name ?? Id);
        }
    }

    /// <remarks>You may make updates to this class, however any changes will be overwritten whenever the class is generated from the config definition file.</remarks>
    public class TrustedIssuers : List<TrustedIssuer>, IConfigObject
    {

        public string DecipherId { get; set; }

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public TrustedIssuers Clone()
        {
            // DecipherId is copied first, then each trusted issuer is deep cloned in order.
            TrustedIssuers clonedTS = new TrustedIssuers()
            {
                DecipherId = DecipherId
            };
            ForEach(ts => clonedTS.Add(ts.Clone()));
            return clonedTS;
        }
    }
}
