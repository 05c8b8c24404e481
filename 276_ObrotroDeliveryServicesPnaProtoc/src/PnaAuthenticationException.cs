/*
 * An exception that carries a PNA error id, which the controller copies into the error response's
 * header. The message given to either constructor also becomes ErrorId. LogMessage and
 * LogMessageArguments store extra text in Exception.Data and trace it whenever they are set.
 */
using System;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    public class PnaAuthenticationException : Exception
    {
        public PnaAuthenticationException(string msg, Exception inner)
            : base(msg, inner)
        {
            // ErrorId is the message itself, so callers pass one of the PnaAuthenticationLogic
            // error constants as msg.
            ErrorId = msg;
        }

        public PnaAuthenticationException(string msg) : base(msg)
        {
            ErrorId = msg;
        }

        public string ErrorId { get; private set; }

        private const string LogMessageKey = "LogMessage";
        public string LogMessage
        {
            get { return Data[LogMessageKey] as string; }
            set
            {
                Data[LogMessageKey] = value;
                PnaProtocol.Authentication.TraceHelper.Tracer.WriteError("PnaAuthenticationException: log message: {0}", value);
            }
        }

        private const string LogMessageArgumentsKey = "LogMessageArguments";
        public object[] LogMessageArguments
        {
            get { return Data[LogMessageArgumentsKey] as object[]; }
            set
            {
                Data[LogMessageArgumentsKey] = value;
                // Formats LogMessage with the new arguments, so set LogMessage first:
                // string.Format throws on a null format.
                PnaProtocol.Authentication.TraceHelper.Tracer.WriteError("PnaAuthenticationException: log message: {0}", string.Format(LogMessage, value));
            }
        }
    }
}
