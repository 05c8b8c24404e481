/*
 * A protocol message identified by a key, a type and the field IDs it relates to. Equality
 * compares key and type exactly but treats the IDs as an unordered collection. The hash uses only
 * the key and IDs, so messages differing only in type still hash alike, which equality allows
 * since equal messages hash equal.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class FormsMessage
    {
        private string[] fieldIds = null;

        public string Key { get; set; }

        public string Type { get; set; }

        public string[] Ids
        {
            get
            {
                // Readers always get an array; an unset list reads as empty, although Equals still
                // tells unset apart from an empty array.
                return (fieldIds != null) ? fieldIds : new string[] { };
            }

            set
            {
                fieldIds = value;
            }
        }

        public override bool Equals(object obj)
        {
            FormsMessage msg = obj as FormsMessage;

            if (msg == null)
            {
                return false;
            }

            if (!Key.Equals(msg.Key, StringComparison.Ordinal))
            {
                return false;
            }

            if (!Type.Equals(msg.Type, StringComparison.Ordinal))
            {
                return false;
            }

            // Unset and empty ID lists are treated differently here: null only equals null.
            if (fieldIds == null)
            {
                return msg.fieldIds == null;
            }
            else if (msg.fieldIds == null)
            {
                return false;
            }

            if (fieldIds.Length != msg.fieldIds.Length)
            {
                return false;
            }

            // Order is ignored: ["a","b"] equals ["b","a"] because each ID is looked up in the
            // other list after the lengths match.
            List<string> thisIds = new List<string>(fieldIds);
            List<string> otherIds = new List<string>(msg.fieldIds);
            foreach (string thisId in thisIds)
            {
                if (!otherIds.Contains(thisId))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            int firstHash = Key != null ? Key.GetHashCode() : 0;

            // do not add the Type to the has code because this would create some issues
            // since messages are sometimes passed as informational with type error or confirmation
            int result = firstHash << 8;
            if (fieldIds != null)
            {
                foreach (string i in fieldIds)
                {
                    result = result ^ i.GetHashCode();
                }
            }
            // The key hash is mixed in twice, shifted and plain. With no IDs and key hash k, the
            // result is (k << 8) ^ k.
            result = result ^ firstHash;

            return result;
        }
    }
}
