/*
 * Carries a string error id plus up to two arguments, and builds the base message as the id alone
 * or the id followed by its arguments in parentheses. isEqual compares ids with ==, which is
 * ordinal and case-sensitive.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// An exception thrown to indicate a coding error.
    /// </summary>
    public class InternalException : Exception
    {

        public static readonly string ErrorId_InternalError = "InternalError";
        public static readonly string ErrorId_InvalidKeystore = "InvalidKeystore";
        public static readonly string ErrorId_CredentialsNeeded = "CredentialsNeeded";
        public static readonly string ErrorId_NoTicketTag = "NoTicketTag";

        public InternalException(string errorId) : base(errorId)
        {
            this.ErrorId = errorId;
            this.ErrorArguments = new List<object>();
        }

        /// <summary>
        /// The message becomes, for example, "NoTicketTag(5)". A null argument adds nothing between
        /// the parentheses, because string concatenation treats null as empty.
        /// </summary>
        public InternalException(string errorId, object arg1) : base(errorId + "(" + arg1 + ")")
        {
            this.ErrorArguments = new List<object> { arg1 };
            this.ErrorId = errorId;
        }

        public InternalException(string errorId, object arg1, object arg2) : base(errorId + "(" + arg1 + "," + arg2 + ")")
        {
            this.ErrorArguments = new List<object> { arg1, arg2 };
            this.ErrorId = errorId;
        }

        /// <summary>
        /// Holds the constructor arguments in order, and is an empty list when only an id was
        /// given.
        /// </summary>
        public List<object> ErrorArguments { get; private set; }

        public bool isEqual(string errorId) {
            return (this.ErrorId == errorId);
        }

        public string ErrorId { get; private set; }

    }
}
