using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    /// <summary>
    /// Maps enum members to their XmlEnum names (or member names when unattributed) and back; both
    /// lookups are built once per closed generic type.
    /// </summary>
    public class XmlEnumParser<TEnum> : IParser<TEnum?> where TEnum : struct
    {
        #region Fields

        /// <summary>
        ///     A cached clean copy of the enumerated type's value to string mapping.
        /// </summary>
        private static readonly Dictionary<TEnum, string> VALUE_STRING_LOOKUP = new Dictionary<TEnum, string>();

        /// <summary>
        ///     A cached clean copy of the string to enumerated type's value mapping.
        /// </summary>
        private static readonly Dictionary<string, TEnum> STRING_VALUE_LOOKUP = new Dictionary<string, TEnum>();

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes the <see cref="XmlEnumParser{TEnum}" /> class.
        /// </summary>
        static XmlEnumParser()
        {
            var theType = typeof(TEnum);

            //Gets the underlying type of the enumeration (e.g. Integer)
            Type underlyingType = Enum.GetUnderlyingType(theType);

            //Gets all the static fields of the enum that are declared as public
            FieldInfo[] fieldInfo = theType.GetFields(BindingFlags.GetField | BindingFlags.Static | BindingFlags.Public);

            foreach (FieldInfo theField in fieldInfo)
            {
                //Gets the fields value
                object rawFieldValue = theField.GetValue(null);
                // The converted value is discarded, so this line only throws if the field value
                // cannot convert to the underlying type.
                Convert.ChangeType(rawFieldValue, underlyingType);

                //Get the str value
                string str = null;
                // Only the first XmlEnumAttribute found is used; any others on the same member are
                // ignored.
                foreach (var attribute in theField.GetCustomAttributes(true))
                {
                    if (attribute is XmlEnumAttribute)
                    {
                        var charAttribute = attribute as XmlEnumAttribute;
                        str = charAttribute.Name;
                        break;
                    }
                }

                // Unboxing a static public field of the enum to TEnum assumes TEnum is an enum
                // type; any other struct fails in the static constructor.
                var enumValue = (TEnum) rawFieldValue;

                //Perform the dictionary insert using the enumValue.
                str = str ?? Enum.GetName(theType, rawFieldValue);
                VALUE_STRING_LOOKUP[enumValue] = str;
                // If two members share a name or numeric value, the later field overwrites the
                // earlier entry, so the two lookups can disagree.
                STRING_VALUE_LOOKUP[str] = enumValue;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        ///     Parses the specified string to the appropriate enumerated type.
        /// </summary>
        /// <param name="textValue">The string representation of the enumerated value e.g. "START".</param>
        /// <returns>The enumerated value, or null if the string is not recognised.</returns>
        public TEnum? Parse(string textValue)
        {
            TEnum theValue;

            // Matching is exact and case-sensitive; unknown or null text yields null rather than
            // an exception.
            if (textValue != null && STRING_VALUE_LOOKUP.TryGetValue(textValue, out theValue))
            {
                return theValue;
            }

            return null;
        }

        /// <summary>
        ///     Formats the specified enumerated value as its string representation.
        /// </summary>
        /// <param name="value">The enumerated type.</param>
        /// <returns>The string representation of the enumerated type.</returns>
        public string Format(TEnum? value)
        {
            if (value == null)
            {
                return null;
            }

            // A value with no named member, e.g. a combined flag or a cast integer, throws
            // KeyNotFoundException.
            return VALUE_STRING_LOOKUP[value.Value];
        }

        #endregion Methods
    }
}
