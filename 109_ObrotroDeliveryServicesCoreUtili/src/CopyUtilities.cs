using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class CopyUtilities
    {
        /// <summary>
        /// Copies a list into a new one, cloning the items that are <see cref="ICloneable"/>; null gives null.
        /// </summary>
        public static List<T> CloneList<T>(IEnumerable<T> source)
        {
            if (source == null)
                return null;
            return source.Select(item => item is ICloneable ? (T)((ICloneable)item).Clone() : item).ToList();
        }
    }
}
