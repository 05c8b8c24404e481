/*
 * Maps strings to TEnum values and back using two lookup tables that a subclass fills through
 * Initialize. The tables are static, so each closed TEnum type has one pair shared by every
 * instance.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class EnumParser<TEnum>
    {
        private static readonly Dictionary<string, TEnum> stringToValueLookup = new Dictionary<string, TEnum>();
        private static readonly Dictionary<TEnum, string> valueToStringLookup = new Dictionary<TEnum, string>();

        public bool TryParse(string stringValue, out TEnum enumValue)
        {
            enumValue = default(TEnum);

            return stringValue != null && stringToValueLookup.TryGetValue(stringValue, out enumValue);
        }

        public bool TryParse(string stringValue, TEnum defaultEnum, out TEnum enumValue)
        {
            enumValue = default(TEnum);

            // When the string is null or not registered, enumValue becomes defaultEnum, and the
            // method returns true in either case.
            bool result = stringValue != null && stringToValueLookup.TryGetValue(stringValue, out enumValue);
            if (!result)
            {
                // unknown value, pass enum from client
                enumValue = defaultEnum;
                result = true;
            }

            return true;
        }

        public string Format(TEnum enumValue)
        {
            string stringValue;
            // Values never passed to Initialize throw ArgumentOutOfRangeException, using the
            // value's ToString text as the parameter name.
            if (!valueToStringLookup.TryGetValue(enumValue, out stringValue))
            {
                throw new ArgumentOutOfRangeException(enumValue.ToString());
            }
            return stringValue;
        }

        /// <summary>
        /// Later pairings overwrite earlier ones with the same key or value, so the last string
        /// registered for a value is the one Format returns.
        /// </summary>
        protected static void Initialize(IDictionary<string, TEnum> pairings)
        {
            foreach (var pair in pairings)
            {
                stringToValueLookup[pair.Key] = pair.Value;
                valueToStringLookup[pair.Value] = pair.Key;
            }
        }
    }
}
