using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Compares items by object reference, ignoring any Equals override.
    /// </summary>
    /// <typeparam name="T">The type of item compared.</typeparam>
    public sealed class ObjectReferenceEqualityComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
