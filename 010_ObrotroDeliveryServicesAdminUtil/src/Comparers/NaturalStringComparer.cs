/*
 * Orders strings through the Windows StrCmpLogicalW function, which compares digit runs by value
 * so that "Item2" precedes "Item10"; null and empty strings count as equal and sort before
 * non-empty ones.
 */
using System.Collections;

namespace Obrotro.DeliveryServices.Admin.Utils.Comparers
{
    using System.Collections.Generic;

    public sealed class NaturalStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y))
            {
                return -1;
            }
            if (!string.IsNullOrEmpty(x) && string.IsNullOrEmpty(y))
            {
                return 1;
            }
            if (string.IsNullOrEmpty(x) && string.IsNullOrEmpty(y))
            {
                return 0;
            }
            return SafeNativeMethods.StrCmpLogicalW(x, y);
        }
    }
}
