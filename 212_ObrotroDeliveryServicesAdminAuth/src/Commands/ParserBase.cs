/*
 * Shared helpers for turning resource keys into localized text. CreateLocalizerInstance loads a
 * type by name and instantiates it as an IAuthenticationLocalizer. GetLocalizedString asks that
 * localizer for a key in the current UI culture. An empty name, an unknown type or a type lacking
 * the interface gives a null localizer, and GetLocalizedString then falls back to the caller's
 * default.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public abstract class ParserBase
    {
        protected static IAuthenticationLocalizer CreateLocalizerInstance(string authLocalizerTypeName)
        {
            if (string.IsNullOrEmpty(authLocalizerTypeName))
            {
                return null;
            }

            // Type.GetType with a name that is not assembly-qualified only searches the calling
            // assembly and mscorlib, returning null if not found.
            var authLocalizerType = Type.GetType(authLocalizerTypeName);
            if (authLocalizerType == null)
            {
                return null;
            }

            // CreateInstance needs a public parameterless constructor and throws without one; the
            // as-cast turns a type that does not implement the interface into null.
            var localizer = Activator.CreateInstance(authLocalizerType) as IAuthenticationLocalizer;
            if (localizer == null)
            {
                return null;
            }

            return localizer;
        }

        protected static string GetLocalizedString(string key, IAuthenticationLocalizer authLocalizer, string defaultValue = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            if (authLocalizer == null)
            {
                return defaultValue;
            }

            // The localizer's answer is returned as is, so a key it lacks does not fall back to
            // defaultValue.
            return authLocalizer.GetResource(key, CultureInfo.CurrentUICulture);
        }
    }
}
