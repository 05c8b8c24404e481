using Obrotro.DeliveryServices.Security.Claims;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// An Auth Domain Claim (uri:obrotro.deliveryservices.claim.authDomain).
    /// </summary>
    public class AuthDomainClaim : Claim
    {
        /// <summary>
        /// The auth domain claim type 
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.authDomain";

        /// <summary>
        /// The auth domain value type
        /// </summary>
        public const string ValueTypeName = "string";
        /// <summary>
        /// Property keys in the claim's Properties dictionary; readers below look them up by these
        /// names.
        /// </summary>
        public const string AthenaCustomerPropertyName = "athenaCustomer";
        public const string CcCustomerIdPropertyName = "ccCustomer";
        public const string GeoContextPropertyName = "geoContext";
        public const string CustomersPropertyName = "customers";

        /// <summary>
        /// Instantiate the Auth Domain Claim
        /// </summary>
        /// <param name="authDomain">The Authentication Domain for this claim.</param>
        /// <param name="ccCustomerId">The Obrotro Cloud Customer Id.</param>
        /// <param name="athenaCustomer">The AthenaCustomerName</param>
        /// <param name="customerAliases">A set of Customer Aliases that this user can access</param>
        /// <param name="geoContext">The region that we are working within</param>
        /// <param name="issuer">The issuer of the claim.</param>
        /// <param name="original">The original issuer of the claim if different from the issuer.</param>
        protected AuthDomainClaim(string authDomain, string athenaCustomer, string ccCustomerId, string geoContext, IList<CustomerAlias> customerAliases, string issuer, string original = null)
            : base(
                null, 
                ClaimTypeName, 
                authDomain, 
                ValueTypeName,
                issuer, 
                original, 
                null)
        {
            // Replaces the null passed to the base; only non-null arguments are added, so a
            // missing key means the argument was null.
            this.Properties = new Dictionary<string, string>();
            if (athenaCustomer != null)
            {
                this.Properties.Add(AthenaCustomerPropertyName, athenaCustomer);
            }

            if (ccCustomerId != null)
            {
                this.Properties.Add(CcCustomerIdPropertyName, ccCustomerId);
            }

            if (geoContext != null)
            {
                this.Properties.Add(GeoContextPropertyName, geoContext);
            }

            if (customerAliases != null)
            {
                // Aliases joined with ',' in "cust:/type/alias" form; Customers splits them again,
                // so an alias holding ',' splits wrongly. An empty list stores an empty string.
                this.Properties.Add(CustomersPropertyName, string.Join(",", customerAliases.Select(alias => alias.ToString())));
            }
        }

        /// <summary>
        /// Create and auth domain claim.
        /// </summary>
        /// <param name="authDomain">The Authentication Domain for this claim.</param>
        /// <param name="issuer">The issuer of the claim.</param>
        /// <param name="original">The original issuer of the claim if different from the issuer.</param>
        /// <param name="athenaCustomer">The Obrotro Cloud Customer Alias for this auth domain.</param>
        /// <param name="ccCustomerId">The Obrotro Cloud Customer Id.</param>
        /// <param name="geoContext">The region of the Auth Domain.</param>
        /// <param name="customerAliases">A composite list of customer aliases from Cloud and SF</param>
        /// <returns>The AuthDomainClaim.</returns>
        public static Claim Create(
            string authDomain,
            string issuer,
            string original = null, 
            string athenaCustomer = null,
            string ccCustomerId = null,
            string geoContext = null,
            IList<CustomerAlias> customerAliases = null)
        {
            // Original issuer defaults to the issuer, as in AthenaSubjectClaim.
            return new AuthDomainClaim(authDomain, athenaCustomer, ccCustomerId, geoContext, customerAliases, issuer, original ?? issuer);
        }

        /// <summary>
        /// Is the claim an Auth Domain Claim?
        /// </summary>
        /// <param name="claim">A claim to examine.</param>
        /// <returns>True if the claim is an Auth Domain Claim, else false.</returns>
        public static bool IsAuthDomainClaim(Claim claim)
        {
            return claim != null && claim.IsAuthDomainClaim();
        }
    }

    /// <summary>
    /// Obrotro Auth Claim (uri:obrotro.deliveryservices.claim.authDomain) extension methods.
    /// </summary>
    public static class AuthDomainClaimExtensions
    {
        /// <summary>
        /// Is the claim an Auth Domain Claim?
        /// </summary>
        /// <param name="claim">The claim to examine.</param>
        /// <returns>True if the claim is an Auth Domain Claim, else false.</returns>
        public static bool IsAuthDomainClaim(this Claim claim)
        {
            return AuthDomainClaim.ClaimTypeName.Equals(claim.ClaimType, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// If this is an Auth Domain Claim, the authentication domain for this claim.
        /// </summary>
        /// <param name="claim">The claim to examine.</param>
        /// <returns>The authentication domain if this is an Auth Domain Claim.</returns>
        public static string AuthDomain(this Claim claim)
        {
            return claim.IsAuthDomainClaim() ? claim.Value : null;
        }

        /// <summary>
        /// True only for an auth domain claim whose cloud customer id and auth domain both match
        /// the customer, ignoring case. Throws for a null claim or customer.
        /// </summary>
        public static bool IsClaimForCustomer(this Claim claim, ICloudCustomer customer)
        {
            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }

            if (customer == null)
            {
                throw new ArgumentNullException("customer");
            }

            // Throws NullReferenceException when the claim has no ccCustomer property, since the
            // lookup then returns null.
            return claim.IsAuthDomainClaim()
                && ObrotroCloudCustomer(claim).Equals(customer.ObrotroCloudCustomerId, System.StringComparison.OrdinalIgnoreCase)
                && AuthDomain(claim).Equals(customer.AuthDomain, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// If this is an Auth Domain Claim, the Athena Customer for this claim.
        /// </summary>
        /// <param name="claim">The claim to examine.</param>
        /// <returns>The Athena Customer if this is an Auth Domain Claim.</returns>
        public static string AthenaCustomer(this Claim claim)
        {
            return claim.IsAuthDomainClaim()
                && claim.Properties != null
                && claim.Properties.ContainsKey(AuthDomainClaim.AthenaCustomerPropertyName)
                ? claim.Properties[AuthDomainClaim.AthenaCustomerPropertyName]
                : null;
        }

        /// <summary>
        /// If this is an Auth Domain Claim, the Obrotro Cloud Customer Id for this claim.
        /// </summary>
        /// <param name="claim">The claim to examine.</param>
        /// <returns>The Obrotro Cloud Customer Id if this is an Auth Domain Claim.</returns>
        public static string ObrotroCloudCustomer(this Claim claim)
        {
            return claim.IsAuthDomainClaim()
                && claim.Properties != null
                && claim.Properties.ContainsKey(AuthDomainClaim.CcCustomerIdPropertyName)
                ? claim.Properties[AuthDomainClaim.CcCustomerIdPropertyName]
                : null;
        }

        /// <summary>
        /// Null when the claim is not an auth domain claim; an empty list when there is no or an
        /// empty customers property; otherwise the comma-split entries, with duplicates kept.
        /// </summary>
        public static ICollection<string> Customers(this Claim claim)
        {
            if (claim == null || !claim.IsAuthDomainClaim())
            {
                return null;
            }

            var theCustomers = new List<string>();

            if (claim.Properties == null || !claim.Properties.ContainsKey(AuthDomainClaim.CustomersPropertyName))
            {
                return theCustomers;
            }

            var customers = claim.Properties[AuthDomainClaim.CustomersPropertyName];
            if (string.IsNullOrEmpty(customers))
            {
                return theCustomers;
            }

            theCustomers.AddRange(customers.Split(','));
            return theCustomers;
        }

        /// <summary>
        /// Get the first Auth Domain Claim.
        /// </summary>
        /// <param name="claimsPrincipal">The IClaimsPrincipal.</param>
        /// <returns>The first Auth Domain Claim or null.</returns>
        public static Claim FirstAuthDomainClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindFirstClaim(claimsPrincipal.Claims, AuthDomainClaim.ClaimTypeName);
        }
    }
}
