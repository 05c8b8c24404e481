// Maps the fault string of a password manager SOAP fault to the exception the callers catch.
using System;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServices.PasswordManager.SoapClient
{
    public static class SoapFaultConverter
    {
        /// <summary>
        /// Returns the exception for the fault named in the message, or null for a fault it doesn't know.
        /// </summary>
        public static Exception convertToException(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }
            if (Contains(message, "TaskDenied"))
            {
                return new TaskDeniedException(message);
            }
            if (Contains(message, "LockedOut"))
            {
                return new UserLockedOutException(message);
            }
            if (Contains(message, "IncorrectAnswer"))
            {
                // The fault names the attempts left, e.g. "IncorrectAnswer: 2 attempts remaining"; none named means none left.
                var attempts = Regex.Match(message, @"(\d+)\s*attempts?\s*remaining", RegexOptions.IgnoreCase);
                return new IncorrectAnswerException(message, attempts.Success ? int.Parse(attempts.Groups[1].Value) : 0);
            }
            if (Contains(message, "InvalidNewPassword"))
            {
                return new InvalidNewPasswordException(message);
            }
            if (Contains(message, "UKRNotRegistered"))
            {
                return new UKRNotRegisteredException(message);
            }
            return null;
        }

        private static bool Contains(string message, string faultName)
        {
            return message.IndexOf(faultName, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
