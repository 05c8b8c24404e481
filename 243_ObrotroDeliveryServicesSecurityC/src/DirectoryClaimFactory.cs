/*
 * Builds a directory claim for one user by looking the user up by security identifier and turning
 * the requested attributes into strings. CreateDirectoryClaim checks its inputs and hands over to
 * GetAttributes. GetAttributes builds a searcher rooted at the configured LDAP root, using a
 * filter made from the preformatted template. DoSearch fetches at most one entry, and
 * AddProperties serializes each requested attribute through GetSerializer. The settings object
 * given to the constructor is kept in Settings and read again on every call.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Text;
    using System.DirectoryServices;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics;

    /// <summary>
    /// Claim Factory used to create Specializations.Directory Client Authority Claims.
    /// </summary>
    public class DirectoryClaimFactory
    {
        /// <summary>
        /// Filter template fixed at construction from the configured category and class names; its
        /// only placeholder {0} later takes the escaped identifier. With category person and class
        /// user it reads (&amp;(objectCategory=person)(objectClass=user)(objectSID={0})).
        /// </summary>
        private readonly string UserFilterFormat;

        public DirectoryClaimFactory(DirectoryClaimFactorySettings settings)
        {
            Settings = settings;

            // settings is dereferenced here, so a null settings argument throws
            // NullReferenceException during construction.
            UserFilterFormat = "(&(objectCategory=" + settings.UserCategoryName + ")" +
                               "(objectClass=" + settings.UserClassName + ")" +
                               "(objectSID={0}))";
        }

        /// <summary>
        /// Attribute Pack settings.
        /// </summary>
        public DirectoryClaimFactorySettings Settings { get; protected set; }

        /// <summary>
        /// Create a claim using the properties from user owning the security identifier. If a claim cannot be created, for example because the required properties cannot be found in the directory.
        /// </summary>
        /// <param name="userSecurityIdentifier">Security identifier for a user in active directory.</param>
        /// <param name="issuer">Issuer.</param>
        /// <param name="original">Original Issuer.</param>
        /// <param name="requiredProperties">The properties to look for in the Active Directory.</param>
        /// <returns>A Claim or null.</returns>
        public Claim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original, IEnumerable<string> requiredProperties)
        {
            // A missing identifier, a null property list or null settings yield null rather than
            // an exception. An empty property list is not rejected here; GetAttributes answers it
            // with an empty dictionary.
            if (string.IsNullOrEmpty(userSecurityIdentifier) || requiredProperties == null || Settings == null)
            {
                return null;
            }

            // The attribute dictionary handed on is null when the search fails or finds no user,
            // and empty when no properties were requested.
            return DirectoryClaim.CreateDirectoryClaim(null, userSecurityIdentifier, issuer, original, GetAttributes(userSecurityIdentifier, requiredProperties, Settings));
        }

        /// <summary>
        /// Obtain the specified directory properties for a given user using a search filter.
        /// </summary>
        /// <param name="userSecurityIdentifier">Security identifier of the user that the search will be based off of.</param>
        /// <param name="requiredProperties">The properties to look for in the Active Directory.</param>
        /// <param name="settings">Used for LDAP search criteria.</param>
        /// <returns>The column names of the Directory and the associated values</returns>
        [System.ComponentModel.Localizable(false)]
        private Dictionary<string, string> GetAttributes(string userSecurityIdentifier, IEnumerable<string> requiredProperties, DirectoryClaimFactorySettings settings)
        {
            // Copied once to an array because it is counted, traced, loaded into the searcher and
            // walked again in AddProperties.
            var properties = requiredProperties.ToArray();
            // With no properties requested, no directory round trip is made at all.
            if (properties.Length == 0)
            {
                return new Dictionary<string, string>();
            }

			Dictionary<string, string> attributes = null;
            DirectoryClaimTracer.Tracer.WriteVerbose("Get Properties from directory: {0}", settings.LdapRoot);
            try
            {
                // Both the entry and the searcher are disposed when the block ends, including when
                // the search throws.
                using (var directoryEntry = new DirectoryEntry(Settings.LdapRoot))
                using (var search = new DirectorySearcher(directoryEntry)
                {
                    ReferralChasing = Settings.ReferralChasing,
                    SearchScope = Settings.SearchScope,
                    Filter = string.Format(UserFilterFormat, EscapeFilterValue(userSecurityIdentifier))
                })
                {
                    // The per-property loop runs only when verbose tracing is on.
                    if (DirectoryClaimTracer.Tracer.TraceVerbose)
                    {
                        DirectoryClaimTracer.Tracer.WriteVerbose("Get {0} Properties using search filter: {1}", properties.Length, search.Filter);
                        foreach (var property in properties)
                        {
                            DirectoryClaimTracer.Tracer.WriteVerbose("\t{0}", property);
                        }
                    }
                    // Only the requested attributes are loaded, so the result carries nothing else
                    // to serialize.
                    search.PropertiesToLoad.Clear();
                    search.PropertiesToLoad.AddRange(properties);

                    // FindOne gives the first matching entry or null; a null result leaves
                    // attributes null.
                    var userSearchResult = DoSearch(search);
                    if (userSearchResult != null)
                    {
                        attributes = AddProperties(userSearchResult, settings.Serializers, properties);
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure, directory errors included, is traced and swallowed, so the caller
                // gets null instead of an exception.
                DirectoryClaimTracer.Tracer.WriteError("Error obtaining AD attributes: {0}", error);
            }
            
			return attributes;
        }

        /// <summary>
        /// Replaces each of the four listed characters with a backslash and its two-digit hex code
        /// and passes every other character through. For example, S-1*( becomes S-1\2a\28. Null or
        /// empty input is returned as is.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (var character in value)
            {
                switch (character)
                {
                    case '(': builder.Append(@"\28"); break;
                    case ')': builder.Append(@"\29"); break;
                    case '*': builder.Append(@"\2a"); break;
                    case '\0': builder.Append(@"\00"); break;
                    default: builder.Append(character); break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets this method catch an access violation raised
        /// inside the native directory call, which the runtime would otherwise not hand to a catch
        /// block. The exception is logged and then rethrown unchanged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private static SearchResult DoSearch(DirectorySearcher searcher)
        {
            try
            {
                return searcher.FindOne();
            }
            catch (AccessViolationException accessViolationException)
            {
                DirectoryClaimLogger.DirectorySearchThrewCorruptedStateException(accessViolationException);
                throw;
            }
        }

        /// <summary>
        /// Produces one entry per requested attribute that the entry actually has; absent
        /// attributes are left out, not added empty. A present attribute with a null value
        /// collection or a null serializer is stored as an empty string. A name listed twice makes
        /// Add throw ArgumentException.
        /// </summary>
        protected static Dictionary<string, string> AddProperties(SearchResult userSearchResult, IDictionary<string, ISerializer> serializers, IEnumerable<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            var properties = new Dictionary<string, string>();
            var userProperties = userSearchResult.Properties;

            foreach (var requiredProperty in requiredProperties)
            {
                if (!userProperties.Contains(requiredProperty))
                {
                    DirectoryClaimTracer.Tracer.WriteVerbose("The required property: {0} was not found in the SearchResult properties", requiredProperty);
                }
                else
                {
                    var serializer = GetSerializer(requiredProperty, serializers);
                    var propertyValue = userProperties[requiredProperty];
                    if (propertyValue != null && serializer != null)
                    {
                        var attributeValue = serializer.PropertyToString(propertyValue);
                        DirectoryClaimTracer.Tracer.WriteVerbose("Add property: {0} with value: {1}",
                                                                 requiredProperty, attributeValue);
                        properties.Add(requiredProperty, attributeValue);
                    }
                    else
                    {
                        DirectoryClaimTracer.Tracer.WriteVerbose("Add property: {0} with empty value", requiredProperty);

                        properties.Add(requiredProperty, string.Empty);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Uses the serializer configured for the attribute name, or a new StringSerializer when
        /// none is configured. The lookup follows the dictionary's own key comparer, and a null
        /// dictionary throws.
        /// </summary>
        public static ISerializer GetSerializer(string property, IDictionary<string, ISerializer> serializers)
        {
            if (!serializers.ContainsKey(property))
            {
                ISerializer serializer = new StringSerializer();
                return serializer;
            }
            return serializers[property];
        }
    }
}
