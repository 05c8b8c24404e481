/*
 * Defines the exceptions raised by the authentication client. Most of them return fixed text from
 * an overridden Message rather than passing a message to the base constructor.
 * ProtocolNotAvailableException and UnexpectedResponseContentTypeException keep their extra value
 * in Exception.Data instead of a field, so the value travels with the exception's Data dictionary.
 * That is the same dictionary ExplicitAuthenticator.Authenticate adds RequestUrl and ActionType to
 * before rethrowing. Message is rebuilt from Data on every read.
 */
using System;

namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class ExplicitAuthenticationFailure : Exception
    {
        public override string Message
        {
            get { return "General Authentication Failure"; }
        }
    }

    public class NullChallengeException : Exception
    {
        public override string Message
        {
            get { return "Null challenge"; }
        }
    }

    public class NoSessionForAuthenticationException : Exception
    {
        public override string Message
        {
            get { return "No session for authentication"; }
        }

    }

    public class UnknownFormException : Exception
    {
        public UnknownFormException()
            : base()
        {}
    }

    public class FormsParserException : Exception
    {
        public FormsParserException(string message)
            : base(message)
        { }
    }

    public class ProtocolNotAvailableException : Exception
    {
        /// <summary>
        /// No message is passed to the base constructor; the overridden Message composes the text
        /// from the stored protocol instead.
        /// </summary>
        public ProtocolNotAvailableException(string protocol)
        {
            Protocol = protocol;
        }

        public string Protocol
        {
            get
            {
                // Reads back through Data, so replacing the "Protocol" entry after construction
                // changes what Message reports; a non-string entry yields null.
                return Data["Protocol"] as string;
            }
            set
            {
                Data["Protocol"] = value;
            }
        }

        public override string Message
        {
            get
            {
                return "Invalid protocol exception. The requested protocol is: " + Protocol;
            }
        }
    }

    public class UnexpectedResponseContentTypeException : Exception
    {
        public UnexpectedResponseContentTypeException(string contentType)
        {
            ContentType = contentType;
        }

        public override string Message
        {
            get
            {
                // Concatenates the stored value, so a null content type gives the bare prefix
                // text.
                return "Unexpected content Type in response: " + ContentType;
            }
        }

        public string ContentType
        {
            get
            {
                return (Data["ContentType"] as string);
            }
            set
            {
                Data["ContentType"] = value;
            }
        }
    }
}
