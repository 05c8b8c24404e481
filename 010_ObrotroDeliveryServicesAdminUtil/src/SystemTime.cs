/*
 * UtcNow returns whatever NowFunc yields, so callers can assign a fixed clock; Reset restores the
 * real UTC clock.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    public static class SystemTime
    {
        public static DateTime UtcNow
        {
            get
            {
                return NowFunc();
            }
        }

        public static Func<DateTime> NowFunc = () => DateTime.UtcNow;

        public static void Reset()
        {
            NowFunc = () => DateTime.UtcNow;
        }
    }
}
