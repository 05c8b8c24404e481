/*
 * Plain IIdentity that holds a name, an authentication type and an authentication flag, set at
 * construction and changeable only by subclasses.
 */
using System;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Security.Claims.Abstractions
{
    public class IdentityBase : IIdentity
    {
        public IdentityBase(string name, string authType, bool isAuthenticated)
        {
            // Empty strings are rejected just like null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (string.IsNullOrEmpty(authType)) throw new ArgumentNullException("authType");

            Name = name;
            AuthenticationType = authType;
            IsAuthenticated = isAuthenticated;
        }

        public IdentityBase(string name, string authType, string isAuthenticated)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (string.IsNullOrEmpty(authType)) throw new ArgumentNullException("authType");
            if (string.IsNullOrEmpty(isAuthenticated)) throw new ArgumentNullException("isAuthenticated");

            Name = name;
            AuthenticationType = authType;
            bool bValue;
            // Boolean.TryParse accepts "true" or "false" in any case and with surrounding
            // whitespace, so "True" gives true; anything else, such as "yes", throws
            // ArgumentOutOfRangeException with the given text as its message.
            if (Boolean.TryParse(isAuthenticated, out bValue))
            {
                IsAuthenticated = bValue;
            }
            else
            {
                throw new ArgumentOutOfRangeException("isAuthenticated", isAuthenticated);
            }
        }

        public string Name { get; protected set; }

        public string AuthenticationType { get; protected set; }

        public bool IsAuthenticated { get; protected set; }
    }
}
