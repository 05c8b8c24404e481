namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class representing the description of an information, warning or error message.
    /// </summary>
    public class FormsMessage
    {
        /// <summary>
        /// This field may be null. Ids never returns null, but Equals and GetHashCode read the raw
        /// field, so a null value and an empty array are treated as different.
        /// </summary>
        private string[] fieldIds;

        /// <summary>
        /// Gets or sets the message resource which will resolve into text to display to the user.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the type of the message, i.e. information, warning, or error.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the fields that relate to this message (i.e. those fields that should be highlighted).
        /// </summary>
        public string[] Ids
        {
            get
            {
                return this.fieldIds ?? new string[0];
            }

            set
            {
                this.fieldIds = value;
            }
        }

        /// <summary>
        /// Tries to compare one message to another.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var msg = obj as FormsMessage;
            if (msg == null)
            {
                return false;
            }

            // Key and Type must be non-null on this instance, or this line throws
            // NullReferenceException. A null on the other side only gives false.
            if (!this.Key.Equals(msg.Key, StringComparison.Ordinal))
            {
                return false;
            }

            if (!this.Type.Equals(msg.Type, StringComparison.Ordinal))
            {
                return false;
            }

            if (this.fieldIds == null)
            {
                return msg.fieldIds == null;
            }

            if (msg.fieldIds == null)
            {
                return false;
            }

            if (this.fieldIds.Length != msg.fieldIds.Length)
            {
                return false;
            }

            List<string> currentFieldList = new List<string>(this.fieldIds);
            List<string> receivedFieldList = new List<string>(msg.fieldIds);

            // This compares ids as sets, ignoring order, with a length check first. Duplicates can
            // make arrays of equal length match wrongly. For example ["a","a"] equals ["a","b"],
            // but ["a","b"] does not equal ["a","a"].
            return currentFieldList.All(receivedFieldList.Contains);
        }

        /// <summary>
        /// Gets the hashcode of the message object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            int hashBase = this.Key != null ? this.Key.GetHashCode() : 0;
            // The key hash is shifted left by 8 bits, and any high bits are lost. Ids are folded
            // in with XOR so their order does not change the hash, matching the order-free
            // comparison in Equals. Type is not included, which still agrees with Equals.
            int hash = hashBase << 8;
            if (this.fieldIds != null)
            {
                // A null element in fieldIds throws here.
                hash = this.fieldIds.Aggregate(hash, (current, id) => current ^ id.GetHashCode());
            }

            return hash ^ hashBase;
        }
    }
}
