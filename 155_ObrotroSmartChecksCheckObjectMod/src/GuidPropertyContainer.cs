/*
 * Converts nullable Guid property values between their typed and raw forms, treating the default
 * Guid as no value so that it is stored and read back as null.
 */
using System;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class GuidPropertyContainer : CISObject.PropertyContainer<Guid?>
    {

        protected override object ValidateAndConvertToRawValue(ref Guid? value)
        {
            // Because value is passed by ref, the normalised null is also what the caller ends up
            // holding, not only the raw form.
            if (value != null)
            {
                if (value == default(Guid))
                {
                    value = null;
                }
            }
            object raw = null;
            if (value != null)
            {
                raw = value.Value;
            }
            return raw;
        }

        protected override Guid? ValidateAndConvertToValue(object value)
        {
            Guid? result = null;

            if (value != null)
            {
                Type operandType = value.GetType();
                if (operandType == typeof(Guid?))
                {
                    if ((value as Guid?) != null)
                    {
                        if (((Guid?)value).Value != default(Guid))
                        {
                            result = (Guid?)value;
                        }
                    }
                }
                else if (operandType == typeof(Guid))
                {
                    if (((Guid)value) != default(Guid))
                    {
                        result = ((Guid)value);
                    }
                }
                else if (operandType == typeof(string))
                {
                    // A string that is not in a Guid format makes the Guid constructor throw a
                    // FormatException.
                    var guidValue = new Guid((value as string));
                    if (guidValue != default(Guid))
                    {
                        result = (guidValue);
                    }
                }
                else if (operandType == typeof(byte[]))
                {
                    // The array must hold exactly 16 bytes, or the Guid constructor throws an
                    // ArgumentException.
                    var guidValue = new Guid((value as byte[]));
                    if (guidValue != default(Guid))
                    {
                        result= (guidValue);
                    }
                }
                else
                {
                    // Any other type, such as an int, is rejected with an ArgumentException naming
                    // the type.
                    throw (new ArgumentException(string.Format("Value of type {0} is not supported", operandType)));
                }
            }
            return result;
        }
    }
}
