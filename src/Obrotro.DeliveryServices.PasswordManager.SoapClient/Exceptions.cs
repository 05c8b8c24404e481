// The faults the password manager services raise, as the self-service forms catch them.
using System;

namespace Obrotro.DeliveryServices.PasswordManager.SoapClient
{
    public class PasswordManagerException : Exception
    {
        public PasswordManagerException(string message) : base(message) { }
    }

    public class TaskDeniedException : PasswordManagerException
    {
        public TaskDeniedException(string message) : base(message) { }
    }

    public class UserLockedOutException : PasswordManagerException
    {
        public UserLockedOutException(string message) : base(message) { }
    }

    public class IncorrectAnswerException : PasswordManagerException
    {
        private readonly int attemptsRemaining;

        public IncorrectAnswerException(string message, int attemptsRemaining) : base(message)
        {
            this.attemptsRemaining = attemptsRemaining;
        }

        /// <summary>How many more answers the user may give before self-service locks them out.</summary>
        public int getAttemptsRemaining()
        {
            return this.attemptsRemaining;
        }
    }

    public class InvalidNewPasswordException : PasswordManagerException
    {
        public InvalidNewPasswordException(string message) : base(message) { }
    }

    public class UKRNotRegisteredException : PasswordManagerException
    {
        public UKRNotRegisteredException(string message) : base(message) { }
    }

    /// <summary>A password manager service could not be reached or failed; ServiceUrl names it.</summary>
    public class ServiceCommunicationException : Exception
    {
        public ServiceCommunicationException(string serviceUrl, Exception innerException)
            : base(serviceUrl, innerException)
        {
            this.ServiceUrl = serviceUrl;
        }

        public string ServiceUrl { get; private set; }
    }
}
