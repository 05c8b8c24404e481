/*
 * Exception for conversion failures; the second constructor builds its message with string.Format,
 * so placeholders must match the arguments.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    public class ConversionException : Exception
    {
        public ConversionException(string message) : base(message)
        {
        }

        public ConversionException(string message, params object[] args) : base(string.Format(message, args))
        {
        }
    }
}
