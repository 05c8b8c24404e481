using System;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// A value created once, on the first read of Value, thread-safely. Hands on to System.Lazy.
    /// </summary>
    public sealed class Lazy35<T> : Lazy<T>
    {
        public Lazy35(Func<T> valueFactory)
            : base(valueFactory)
        {
        }
    }

    /// <summary>
    /// Parses the names of an enum's members, ignoring case. Numbers and unknown names do not parse.
    /// </summary>
    public static class EnumParser<TEnum> where TEnum : struct
    {
        public static bool TryParse(string value, out TEnum result)
        {
            result = default(TEnum);
            var name = value == null ? null : Enum.GetNames(typeof(TEnum)).FirstOrDefault(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                return false;
            }
            result = (TEnum)Enum.Parse(typeof(TEnum), name);
            return true;
        }

        /// <summary>
        /// Parses the value as TryParse does; a value that does not parse gives defaultValue.
        /// </summary>
        public static TEnum Parse(string value, TEnum defaultValue)
        {
            TEnum result;
            return TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Parses the value as TryParse does; a value that does not parse throws ArgumentException.
        /// </summary>
        public static TEnum Parse(string value)
        {
            TEnum result;
            return TryParse(value, out result) ? result : throw new ArgumentException(string.Format("'{0}' is not a name of {1}.", value, typeof(TEnum).Name));
        }

        /// <summary>
        /// The member's name, as TryParse reads it back.
        /// </summary>
        public static string Format(TEnum value)
        {
            return value.ToString();
        }
    }
}
