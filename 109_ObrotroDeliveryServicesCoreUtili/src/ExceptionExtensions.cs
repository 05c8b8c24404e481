using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Iterates all exceptions related to the given one following the InnerException
        /// chain. If <paramref name="includeSelf"/> is false, we start with the inner 
        /// exception and continue until we stop.  If <paramref name="includeSelf"/> is 
        /// <code>true</code>, we start with the given exception and continue until
        /// we stop.
        /// </summary>
        public static IEnumerable<Exception> GetNestedExceptions(this Exception exception, bool includeSelf = false)
        {
            if (exception != null)
            {
                var currentException = includeSelf ? exception : exception.InnerException;

                while (currentException != null)
                {
                    yield return currentException;

                    currentException = currentException.InnerException;
                }
            }
        }
        public static TException GetNestedExceptionOfType<TException>(this Exception exception, bool includeSelf = false) where TException : class
        {
            var exceptionChain = exception.GetNestedExceptions(includeSelf);
            var targetException = exceptionChain.OfType<TException>().FirstOrDefault();
            return targetException;
        }
    }
}
