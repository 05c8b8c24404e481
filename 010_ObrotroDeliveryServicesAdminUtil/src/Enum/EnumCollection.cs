/*
 * Builds a list of value and display-text pairs for an enum type from the dictionary a supplied
 * delegate returns, keeping only members with non-empty text. The indexer finds the pair for a
 * given value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Enum
{
    public class EnumCollection<TEnum> : List<EnumContainer<TEnum>> where TEnum : struct
    {
        public EnumCollection(Func<Dictionary<TEnum, string>> resourceStringLookUpMethod)
        {
            var enumType = typeof (TEnum);
            // The struct constraint admits any value type, so the enum requirement is enforced
            // here at run time.
            if(!enumType.IsEnum)
            {
                throw new ArgumentException(Resources.EnumCollection_ArgumentException_OnlyEnumTypesSupported);
            }

            LookUpTable = resourceStringLookUpMethod.Invoke();
            FieldInfo[] fi = typeof (TEnum).GetFields(BindingFlags.Static | BindingFlags.Public);

            foreach(FieldInfo staticField in fi)
            {
                var actualvalue = (TEnum) staticField.GetValue(null);
                string resourceString = GetResourceString(actualvalue);
                // TryGetValue sets the out value to null on a miss, so members missing from the
                // dictionary, or present with empty text, are left out; a null dictionary leaves
                // the list empty.
                if(!string.IsNullOrEmpty(resourceString))
                {
                    var container = new EnumContainer<TEnum>(actualvalue, resourceString);
                    Add(container);
                }
            }
        }

        private string GetResourceString(TEnum key)
        {
            var outString = string.Empty;
            if(LookUpTable != null)
            {
                LookUpTable.TryGetValue(key, out outString);
            }
            return outString;
        }

        public EnumContainer<TEnum> this [TEnum index]
        {
            get
            {
                try
                {
                    // Find returns null when no pair holds the value; for members sharing one
                    // value, the first pair in the list is returned.
                    return Find(container => container.OriginalValue.Equals(index));
                }
                catch
                {
                    return null;
                }
            }
        }
        private readonly Dictionary<TEnum, string> LookUpTable;
    }
}
