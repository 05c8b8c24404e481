/*
 * Pairs an enum value with its display text: ToString returns the text, while equality and hashing
 * look only at the value, so two containers for one value with different text are equal.
 */
using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Utils.Enum
{
    public sealed class EnumContainer<TEnum> where TEnum : struct
    {
        public EnumContainer(TEnum value, string description)
        {
            OriginalValue = value;
            Description = description;
        }

        public TEnum OriginalValue { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            return Description;
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }

            // Any object that is not this exact generic container type yields false.
            var eCont = obj as EnumContainer<TEnum>;
            if(eCont != null)
            {
                return eCont.OriginalValue.Equals(OriginalValue);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return OriginalValue.GetHashCode();
        }
    }
}
