using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Project each element of a sequence into a new form 
        /// ignoring any null element of the selector function.
        /// </summary>
        /// <typeparam name="T">The type of the elements of source</typeparam>
        /// <typeparam name="TResult">The type of the value returned by selector</typeparam>
        /// <param name="source">A sequence of values to project</param>
        /// <param name="selector">A transform function to apply to each element</param>
        public static IEnumerable<TResult> SelectIgnoringNulls<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            foreach (var element in source)
            {
                var result = selector.Invoke(element);
                if (result != null)
                {
                    yield return result;
                }
            }
        }
    }
}
