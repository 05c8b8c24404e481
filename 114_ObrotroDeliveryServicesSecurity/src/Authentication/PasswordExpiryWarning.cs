/*
 * Holds a password expiry warning: the days left before expiry, an expiry time computed from them,
 * and whether to show the notice based on Windows policy. The constructor clamps negative days to
 * zero, while the DaysUntilExpiry setter rejects them with an exception.
 */
using System;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Security.Authentication
{
    public class PasswordExpiryWarning
    {
        private int DaysUntilPasswordExpires;
        public PasswordExpiryWarning() : this(0, false) { }        

        public PasswordExpiryWarning(int daysUntilExpiry, bool showPasswordExpiryNoticeBasedOnWindowsPolicy)
        {
            DaysUntilExpiry = daysUntilExpiry < 0 ? 0 : daysUntilExpiry;
            // ExpiryTime is set once here and is not recalculated when DaysUntilExpiry changes
            // later; for example, 3 days at 08:00 gives 20:00 three days later.
            ExpiryTime = SystemTime.Now + DaysUntilExpiry.Days() + 12.Hours();
            ShowExpiryNoticeBasedOnWindowsPolicy = showPasswordExpiryNoticeBasedOnWindowsPolicy;
        }

        
        public int DaysUntilExpiry
        {
            get
            {
                return DaysUntilPasswordExpires;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                DaysUntilPasswordExpires = value;
            }
        }

        public bool ShowExpiryNoticeBasedOnWindowsPolicy
        {
            get;
            set;
        }

        public DateTime ExpiryTime
        {
            get;
            set;
        }
    }
}
