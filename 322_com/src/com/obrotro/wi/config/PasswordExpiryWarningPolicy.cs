using System;

using com.obrotro.wi.types;
using com.obrotro.wing;
using com.obrotro.wing.types;
using com.obrotro.wing.util;

using global::config.config;

namespace com.obrotro.wi.config
{
    /**
     * Holds the configuration parameters that define the behaviour of
     * password expiry warnings to the client.
     */
    public sealed class PasswordExpiryWarningPolicy
    {
        /*
         * Default values
         */
        private const int DAYS_UNTIL_EXPIRY_MAX = 999;
        /// <summary>
        /// Used when the configured mode is null, empty or whitespace.
        /// </summary>
        private static readonly ShowPasswordExpiryWarning DEFAULT_MODE = 
            ShowPasswordExpiryWarning.NEVER;
        private const int DEFAULT_PERIOD = 14;

        /**
         * Password warning mode.
         */
        private readonly ShowPasswordExpiryWarning warnMode = DEFAULT_MODE;

        /**
         * Period in days a warning should be generated before passwords
         * expire. Has a value of DEFAULT_PERIOD if not explicitly configured.
         */
        private readonly int warnPeriod = DEFAULT_PERIOD;

        public PasswordExpiryWarningPolicy() {
        }

        /// <summary>
        /// Either string may be absent: a blank mode gives NEVER and a null period gives 14 days.
        /// </summary>
        public PasswordExpiryWarningPolicy(String showMode, String period) 
        {
            warnMode = parseShowPasswordExpiryWarning(showMode);
            warnPeriod = parseExpiryWarningPeriod(period);

            // Accepted range is 0 to 999 days inclusive; a value such as "1000" parses but is
            // rejected here.
            if (!isValidPeriod(warnPeriod))
            {
                throw new ConfigurationException(CommonStringsLocaliser.
                    GetInvalidPasswordExpiryWarningPeriodMessage(period));
            }
        }

        /**
         * 
         * @param warnMode mode for generating password expiry notifications.
         * @param warnPeriod amount of time, in days, remaining until password
         * expiry.
         */
        public PasswordExpiryWarningPolicy(ShowPasswordExpiryWarning warnMode, int warnPeriod) 
        {
            this.warnMode = warnMode;
            this.warnPeriod = warnPeriod;

            if (!isValidPeriod(this.warnPeriod))
            {
                throw new ConfigurationException(CommonStringsLocaliser.
                    GetInvalidPasswordExpiryWarningPeriodMessage(warnPeriod.ToString()));
            }
        }

        /**
         * Indicates if a password expiry notification is required based on the warning
         * mode and the number of days remaining until password expiry.
         * 
         * @param result - used to check current elapsed time before password expiry.
         * 
         * @return true if a password expiry notification is required, false otherwise.
         */
        public bool isUserNotificationRequired(AccessTokenValidity result)
        {
            // Only a successful validation, plain or within the expiry period, can produce true.
            bool notifyUser = false;
            if (null == result)   
            {
                notifyUser = false;
            }

            // Has a valid result.
            else if ((!result.ValidationResult.Equals(AccessTokenValidationResult.SUCCESS)) && 
                     (!result.ValidationResult.Equals(AccessTokenValidationResult.SUCCESS_IN_EXPIRY_PERIOD))) {
                notifyUser = false;
            }
            
            // We have a valid authentication attempt (with or without password expiry warning)
            else if (ShowPasswordExpiryWarning.NEVER.Equals(warnMode))  
            {
                 notifyUser = false;
            }
            else if (ShowPasswordExpiryWarning.WINDOWS_POLICY.Equals(warnMode))
            {
                notifyUser = result.IsPasswordWarningRequired;
            }
            else if (ShowPasswordExpiryWarning.CUSTOM.Equals(warnMode)) 
            {

                int daysUntilPasswordExpiry = result.DaysUntilPasswordExpiry;
                // In CUSTOM mode a day count below 0 or above 999 is treated as no usable value
                // and never warns.
                if (daysUntilPasswordExpiry < 0 || daysUntilPasswordExpiry 
                    > DAYS_UNTIL_EXPIRY_MAX)
                {
                    notifyUser = false;
                }
                else if (daysUntilPasswordExpiry == 0)
                {
                    // On the expiry day itself the decision is left to the token's own warning
                    // flag rather than the period.
                    notifyUser = result.IsPasswordWarningRequired;
                }
                else 
                {
                    // E.g. with the default period of 14, 14 days left warns and 15 does not.
                    notifyUser = daysUntilPasswordExpiry <= warnPeriod;
                }
            }
            return notifyUser;
        }

        public override string ToString()
        {
            return "warnPeriod=" + warnPeriod + ",showMode=" + warnMode;
        }

        public int getWarnPeriod()
        {
            return warnPeriod;
        }

        public ShowPasswordExpiryWarning getWarnMode()
        {
            return warnMode;
        }

        public override bool Equals(Object o)
        {
            // Cast the input param as a PasswordExpiryWarningPolicy
            PasswordExpiryWarningPolicy policy = o as PasswordExpiryWarningPolicy;

            // If this object could not be cast to a PasswordExpiryWarningPolicy then
            // it is either null or of another type.  Therefore, these two 
            // references are not equal.
            if (policy == null) 
            {
                return false;
            }
            
            // Compare objects for equality.
            return (warnPeriod == policy.warnPeriod) &&
                warnMode.Equals(policy.warnMode);
        }

        public override int GetHashCode() {
            // Must combine only warnMode and warnPeriod, the same fields Equals compares.
            int result = 2019147160;
            result ^= warnMode.GetHashCode();
            result += warnPeriod;
            return result;
        }

        private static bool isValidPeriod(int period) 
        {
            if (period < 0 || period > DAYS_UNTIL_EXPIRY_MAX) 
            {
                return false;
            }
            return true;
        }

        private static int parseExpiryWarningPeriod(String period)
        {
            // The default is DEFAULT_PERIOD if the warning period is not specified
	        if (period == null)
	        {
                return DEFAULT_PERIOD;
	        }

            int periodValue;
            // Surrounding whitespace is allowed; any other non-integer text, including an empty
            // string, is a configuration error.
            if (!int.TryParse(period.Trim(), out periodValue))
            {
                throw new ConfigurationException(
                    CommonStringsLocaliser.GetInvalidPasswordExpiryWarningPeriodMessage(
                    period));
            }

            return periodValue;
        }

        private static ShowPasswordExpiryWarning parseShowPasswordExpiryWarning(String str) 
        {
	        if (Strings.IsEmptyOrWhitespace(str))
	        {
		        return DEFAULT_MODE;
	        }

	        // fromString returns null for an unknown name, which becomes a configuration error.
	        ShowPasswordExpiryWarning mode = ShowPasswordExpiryWarning.fromString(str);
	        if (null == mode)
	        {
		        throw new ConfigurationException(
                    CommonStringsLocaliser.GetInvalidShowPasswordExpiryWarningMessage(str));
	        }
	        return mode;
        }
    }    
}
