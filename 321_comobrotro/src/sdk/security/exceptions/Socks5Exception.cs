/*
 * Represents a SOCKS5 failure as an IOException that carries a numeric error code and can
 * optionally wrap a lower-level exception. getLocalizedMessage passes getInternalErrorMessage to
 * Socks5Localiser. getInternalErrorMessage returns the wrapped exception's message when one is
 * set, and otherwise the code as a number. ToString and getMessage both go through
 * getLocalizedMessage, so a subclass that overrides it changes all three. StackTrace adds the
 * wrapped exception's trace after a "Caused by: " prefix.
 */
namespace com.obrotro.sdk.security.exceptions
{
    using com.obrotro.sdk.security.socks;
    using System;
    using System.IO;

    public class Socks5Exception : IOException
    {
        protected static readonly string LOCALIZED_STRINGS = "ssl_strings";
        private static readonly string CAUSE_PREFIX = "Caused by: ";
        /// <summary>
        /// Codes that callers pass to the constructor and read back through getError. Subclasses
        /// compare against them; for example, Socks5RedirectionException tests for
        /// RULESET_PROHIBITS.
        /// </summary>
        public static readonly int UNKNOWN_ERROR = 0;
        public static readonly int GENERAL_SERVER_FAILURE = 1;
        public static readonly int RULESET_PROHIBITS = 2;
        public static readonly int NETWORK_UNREACHABLE = 3;
        public static readonly int HOST_UNREACHABLE = 4;
        public static readonly int CONNECTION_REFUSED = 5;
        public static readonly int TTL_EXPIRED = 6;
        public static readonly int UNSUPPORTED_COMMAND = 7;
        public static readonly int UNSUPPORTED_ADDRESS_TYPE = 8;
        public static readonly int BAD_SOCKET_SUPPLIED = 9;
        public static readonly int PROXY_UNABLE_TO_COMPLY = 10;
        public static readonly int PREMATURE_EOF = 11;
        private int error;
        /// <summary>
        /// Set only through setWrappedException. When it is present, its message is used instead of
        /// the numeric code, and its trace is added to StackTrace.
        /// </summary>
        private Exception wrappedException;

        /// <summary>
        /// Calls the parameterless base constructor, so Exception.Message keeps the framework's
        /// default text. The localised text is available only through getLocalizedMessage and the
        /// members that call it.
        /// </summary>
        public Socks5Exception(int error)
        {
            this.error = error;
        }

        public void setWrappedException(Exception e)
        {
            this.wrappedException = e;
        }

        public virtual string getErrorMessageCode()
        {
            return "socks5Exception.failed";
        }


        public virtual string getInternalErrorMessage()
        {
            // With a wrapped exception, its Message is returned. Without one, error 5 gives the
            // text "5".
            if (this.wrappedException != null)
            {
                return this.wrappedException.Message;
            }
            return this.error.ToString();
        }

        public virtual string getLocalizedMessage()
        {
            return Socks5Localiser.GetSocks5FailedMessage(getInternalErrorMessage());
        }

        public override string ToString()
        {
            return getLocalizedMessage();
        }

        /// <summary>
        /// This is an ordinary method, not an override of Exception.Message, so code that reads
        /// Message still gets the base text.
        /// </summary>
        public string getMessage()
        {
            return getLocalizedMessage();
        }

        public int getError()
        {
            return this.error;
        }

        public override string StackTrace
        {
            get
            {
                string stackTrace = base.StackTrace;
                if (this.wrappedException != null)
                {
                    // No separator or newline goes between the two traces. If base.StackTrace is
                    // null because the exception was never thrown, string concatenation treats it
                    // as empty.
                    stackTrace += CAUSE_PREFIX + this.wrappedException.StackTrace;
                }
                return stackTrace;
            }
        }
    }
}
