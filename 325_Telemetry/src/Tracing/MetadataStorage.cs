/*
 * Collects trace items with message id 65534 into complete sets, one per provider, and enumerates
 * the finished sets. A set is complete when every slot, sized by the part count in the item's user
 * data, has been filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telemetry.Tracing
{
    public class MetadataStorage : IEnumerable<TraceItem>
    {
        private Dictionary<Guid, TraceItem[]> _metadata = new Dictionary<Guid, TraceItem[]>();
        private Dictionary<Guid, TraceItem[]> _incomplete = new Dictionary<Guid, TraceItem[]>();

        public bool StoreIfNeeded(TraceItem item)
        {
            // Other messages return false so the caller handles them; true means the item was
            // taken as metadata.
            if (item.MessageId != 65534)
            {
                return false;
            }
            // Once a provider's set is complete, further parts are accepted but not stored.
            if (_metadata.ContainsKey(item.ProviderGuid))
            {
                return true;
            }
            // Bytes 4-5 hold the part count and bytes 6-7 hold this part's index.
            ushort messageCount = BitConverter.ToUInt16(item.UserDataContents, 4);
            ushort index = BitConverter.ToUInt16(item.UserDataContents, 6);
            TraceItem[] messages;
            if (_incomplete.TryGetValue(item.ProviderGuid, out messages))
            {
                // A repeated index keeps the first copy.
                if (messages[index] == null)
                {
                    messages[index] = item;
                }
            }
            else
            {
                messages = new TraceItem[messageCount];
                messages[index] = item;
                _incomplete.Add(item.ProviderGuid, messages);
            }
            // For example, with a count of 3 and parts arriving at indexes 2, 0, 1, the set moves
            // to _metadata when the third part arrives.
            if (!messages.Any(i => i == null))
            {
                _metadata.Add(item.ProviderGuid, messages);
                _incomplete.Remove(item.ProviderGuid);
            }
            return true;
        }

        public IEnumerator<TraceItem> GetEnumerator()
        {
            foreach (var messages in _metadata.Values)
            {
                foreach (var message in messages)
                {
                    yield return message;
                }
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
