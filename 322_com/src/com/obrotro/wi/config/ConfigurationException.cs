/*
 * Signals a configuration failure, built from a message alone or a message plus the inner
 * exception that caused it.
 */
using System;

namespace com.obrotro.wi.config
{
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message)
            : base(message)
        { }
        public ConfigurationException(string message, Exception exception)
            : base(message, exception)
        { }
    }
}
