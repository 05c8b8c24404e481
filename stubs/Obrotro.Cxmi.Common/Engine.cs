// Stand-in for the setup engine's services (Obrotro.Cxmi.Common): the engine's property store,
// its condition expressions and its service registry, with only the members the setup screens call.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.Cxmi.Common
{
    public partial interface ICxmiEngine
    {
        /// <summary>Named values that the engine and its packages share.</summary>
        IDictionary<string, string> PropertyStore { get; }
    }

    public static partial class Expression
    {
        /// <summary>
        /// Evaluates a stored condition: true/false, or a number (non-zero is true), optionally
        /// negated with a leading '!'. Anything else is false.
        /// </summary>
        public static bool EvaluateCondition(string condition)
        {
            var text = (condition ?? string.Empty).Trim();
            if (text.StartsWith("!", StringComparison.Ordinal))
            {
                return !EvaluateCondition(text.Substring(1));
            }

            bool flag;
            if (bool.TryParse(text, out flag))
            {
                return flag;
            }

            double number;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number != 0;
        }
    }

    public static partial class ServiceLocator
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        /// <summary>Registers the instance that serves a type; a later registration replaces it.</summary>
        public static void RegisterService(Type serviceType, object service)
        {
            lock (Services)
            {
                Services[serviceType] = service;
            }
        }
    }
}
