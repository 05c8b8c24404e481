using System;

namespace Obrotro.DeliveryServices.Framework.FileBased
{
    /// <summary>
    /// Extension helpers that let a chain of property reads stop at the first null.
    /// </summary>
    public static class NullAccessor
    {
        /// <summary>
        /// Invoke functor if instance is non-null, otherwise return the default value.
        /// </summary>
        /// <typeparam name="T">the type of the opbject being accessed.</typeparam>
        /// <typeparam name="TResult">the type of the property being retrieved.</typeparam>
        /// <param name="instance">the instance whose property should be retrieved.</param>
        /// <param name="accessor">the functor to get the property.</param>
        /// <param name="defaultValue">the value to use if the instance is null.</param>
        public static TResult GetOrDefault<T, TResult>(this T instance, Func<T, TResult> accessor, TResult defaultValue = default(TResult)) where T: class
        {
            // The accessor is never called on a null instance, so it needs no null check of its
            // own.
            TResult result = instance == null ? defaultValue : accessor(instance);
            return result;
        }
    }
}
