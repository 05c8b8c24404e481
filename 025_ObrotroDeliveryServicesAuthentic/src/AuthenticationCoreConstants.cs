/*
 * Shared constants for the authentication service; the Guid is static readonly because C# allows
 * const only for primitives and strings.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Services.Installer
{
    public static class AuthenticationCoreConstants
    {
        public const string AuthenticationServiceNoun = "DSAuthentication";
        public static readonly Guid AuthenticationServiceClassId = new Guid("f6187c57-9ed1-4169-9c81-bfd94c9b1123");
    }
}
