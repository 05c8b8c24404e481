/*
 * Exception that carries a message, an inner cause and a LaunchConversionErrorType that is fixed
 * at construction.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing
{
    public class LaunchConversionException : System.Exception
    {
        private readonly LaunchConversionErrorType errorType;

        public LaunchConversionException(string msg, LaunchConversionErrorType errorType, System.Exception cause)
            : base(msg, cause)
        {
            this.errorType = errorType;
        }

        /// <summary>
        /// Returns the error type given to the constructor, which is readonly.
        /// </summary>
        public LaunchConversionErrorType getErrorType()
        {
            return this.errorType;
        }
    }
}
