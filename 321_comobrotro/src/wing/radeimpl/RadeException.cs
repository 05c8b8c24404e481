/*
 * An exception that carries a string error identifier, returned by getErrorId, together with an
 * optional description used as its Message.
 */
using System;

namespace com.obrotro.wing.radeimpl
{
    class RadeException : Exception
    {
        private String errorId;

        public RadeException(String errorId)
        {
            this.errorId = errorId;
        }

        public RadeException(String errorId, String description)
            : base(description)
        {
            this.errorId = errorId;
        }

        public String getErrorId()
        {
            return errorId;
        }
    }
}
