// The exceptions the WING access tokens and AccessTokenConverter raise for sign-in data they refuse.
namespace Obrotro.DeliveryServices.WING.Exceptions
{
    using System;

    /// <summary>The username given is empty.</summary>
    [Serializable]
    public class BlankUsernameException : Exception
    {
        public BlankUsernameException()
        {
        }

        public BlankUsernameException(string message) : base(message)
        {
        }
    }

    /// <summary>The domain is missing, not allowed, or given twice (in the account and as the domain).</summary>
    [Serializable]
    public class InvalidDomainException : Exception
    {
        public InvalidDomainException()
        {
        }

        public InvalidDomainException(string message) : base(message)
        {
        }
    }

    /// <summary>The credentials are not in a form WING can process.</summary>
    [Serializable]
    public class InvalidCredentialsFormatException : Exception
    {
        public InvalidCredentialsFormatException()
        {
        }

        public InvalidCredentialsFormatException(string message) : base(message)
        {
        }
    }

    /// <summary>A domain\username account cannot be split into its two parts.</summary>
    [Serializable]
    public class InvalidUDPFormatException : Exception
    {
        public InvalidUDPFormatException()
        {
        }

        public InvalidUDPFormatException(string message) : base(message)
        {
        }
    }

    /// <summary>A user principal name cannot be split into its two parts.</summary>
    [Serializable]
    public class InvalidUPNFormatException : Exception
    {
        public InvalidUPNFormatException()
        {
        }

        public InvalidUPNFormatException(string message) : base(message)
        {
        }
    }

    /// <summary>The user SID is not a valid security identifier.</summary>
    [Serializable]
    public class InvalidUserSIDException : Exception
    {
        public InvalidUserSIDException()
        {
        }

        public InvalidUserSIDException(string message) : base(message)
        {
        }
    }

    /// <summary>A group SID is not a valid security identifier.</summary>
    [Serializable]
    public class InvalidGroupSIDException : Exception
    {
        public InvalidGroupSIDException()
        {
        }

        public InvalidGroupSIDException(string message) : base(message)
        {
        }
    }

    /// <summary>Domain\username credentials are given where the configuration allows only UPNs.</summary>
    [Serializable]
    public class UDPCredentialsDisallowedException : Exception
    {
        public UDPCredentialsDisallowedException()
        {
        }

        public UDPCredentialsDisallowedException(string message) : base(message)
        {
        }
    }

    /// <summary>UPN credentials are given where the configuration allows only domain\username.</summary>
    [Serializable]
    public class UPNCredentialsDisallowedException : Exception
    {
        public UPNCredentialsDisallowedException()
        {
        }

        public UPNCredentialsDisallowedException(string message) : base(message)
        {
        }
    }
}
