/*
 * Keeps a string property either null or holding at least one non-whitespace character: blank
 * input becomes null in both directions, and a value of any other type is rejected.
 */
using System;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class NonWhiteSpaceStringPropertyContainer : CISObject.PropertyContainer<string>
    {
        protected override 
        object ValidateAndConvertToRawValue(ref string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // Set through ref, so the caller's value becomes null too, not only the raw form.
                value = null;
            }
            return value;
        }

        protected override
        string ValidateAndConvertToValue(object value)
        {
            string newValue = null;

            if (value != null)
            {
                var operandType = value.GetType();
                if (operandType == typeof(string))
                {
                    if (!string.IsNullOrWhiteSpace((value as string)))
                    {
                        newValue = (value as string);
                    }
                }
                else
                {
                    throw (new ArgumentException(string.Format("Value of type {0} is not supported", operandType)));
                }
            }

            return newValue;
        }
    }
}
