/*
 * Wraps HkmvClient calls for secrets, attachments and values stored under a control plane by
 * turning a control plane name and key into one path and passing the other arguments through
 * unchanged. Overloads without a control plane fill in HkmvClient.ControlPlaneId. The synchronous
 * readers block on the task's Result. The wildcard readers use the key without the control plane
 * prefix and flatten the reply with ConvertToList.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        public Task<HierarchicalKeyMultiValueSecret> UpsertKeySecretAsync(string controlplane, string key, string secretName, string value)
        {
            // The path is formatted as controlplanes/{controlplane}/{key}, so controlplane cp1 and
            // key a/b become controlplanes/cp1/a/b; each key-scoped method here builds it the same
            // way.
            return HkmvClient.UpsertSecretAsync(string.Format("controlplanes/{0}/{1}", controlplane, key), secretName, value);
        }
        public Task<HierarchicalKeyMultiValueSecret> DeleteKeySecretAsync(string controlplane, string key, string secretName)
        {
            return HkmvClient.DeleteSecretAsync(string.Format("controlplanes/{0}/{1}", controlplane, key), secretName);
        }
        public Task<IList<HierarchicalKeyMultiValueAttachment>> DeleteKeyAttachmentAsync(string controlplane, string key, string attachmentName)
        {
            return HkmvClient.DeleteAttachmentAsync(string.Format("controlplanes/{0}/{1}", controlplane, key), attachmentName);
        }
        public Task<HierarchicalKeyMultiValueAttachment> UpsertKeyAttachmentAsync(string controlplane, string key, string attachmentName, string localFileName, string contentType)
        {
            return HkmvClient.UpsertAttachmentAsync(string.Format("controlplanes/{0}/{1}", controlplane, key), attachmentName, localFileName, contentType);
        }

        public Task<HierarchicalKeyMultiValueAttachment> UpsertKeyAttachmentAsync(string controlplane, string key, string attachmentName, Stream stream, string contentType)
        {
            return HkmvClient.UpsertAttachmentAsync(string.Format("controlplanes/{0}/{1}", controlplane, key), attachmentName, stream, contentType);
        }

        /// <summary>
        /// Writes the attachment into the caller's stream and returns HkmvClient's bool result as
        /// is.
        /// </summary>
        public Task<bool> GetKeyAttachmentAsync(string controlplane, string key, string attachmentName, Stream stream)
        {
            return HkmvClient.GetAttachmentAsync(string.Format("controlplanes/{0}/{1}", controlplane, key), attachmentName, stream);
        }

        public Task<bool> GetKeyAttachmentAsync(string controlplane, string key, string attachmentName, string localFileName)
        {
            return HkmvClient.GetAttachmentAsync(string.Format("controlplanes/{0}/{1}", controlplane, key), attachmentName, localFileName);
        }
        public Task<IList<HierarchicalKeyMultiValueAttachment>> GetKeyAttachmentsAsync(string controlplane, string key)
        {
            return HkmvClient.GetAttachmentsAsync(string.Format("controlplanes/{0}/{1}", controlplane, key));
        }
        public Dictionary<string, object> GetKeyValue(string key)
        {
            return GetKeyValue(HkmvClient.ControlPlaneId, key);
        }
        public Dictionary<string, object> GetKeyValue(string controlplane, string key)
        {
            return GetKeyValue<Dictionary<string, object>>(controlplane, key);
        }

        public T GetKeyValue<T>(string key)
        {
            return this.GetKeyValue<T>(HkmvClient.ControlPlaneId, key);
        }

        /// <summary>
        /// Blocks on GetAsync through Result, so a failed request surfaces as an
        /// AggregateException. Only the Values part of the reply is converted to T, and a missing
        /// reply or missing Values yields default(T), which is null for the Dictionary overloads.
        /// </summary>
        public T GetKeyValue<T>(string controlplane, string key)
        {
            var hkmv = HkmvClient.GetAsync(string.Format("controlplanes/{0}/{1}", controlplane, key)).Result;
            var value = hkmv == null ? null : hkmv.ToObject<HierarchicalKeyMultiValue>();
            if (value != null && value.Values != null)
            {
                return value.Values.ToObject<T>();
            }
            return default(T);
        }


        public async Task<List<HierarchicalKeyMultiValue>> GetKeyValueWildAsync(string key, int depth = 0,
            int limit = 100)
        {
            // The key is used as given, with no controlplanes/ prefix, and limit and depth are
            // forwarded with the argument between them fixed at 0.
            var hkmv = await HkmvClient.GetAsync(key, limit, 0, depth);
            if (hkmv != null)
            {
                // ConvertToList also receives the requested key; a null reply returns null rather
                // than an empty list, so callers must check for null.
                var list = ConvertToList(hkmv.ToObject<HierarchicalKeyMultiValue>(), key);
                return list;
            }
            return null;
        }

        /// <summary>
        /// Same request and null return as GetKeyValueWildAsync, but it blocks on Result.
        /// </summary>
        public List<HierarchicalKeyMultiValue> GetKeyValueWild(string key, int depth = 0,
            int limit = 100)
        {
            var hkmv = HkmvClient.GetAsync(key, limit, 0, depth).Result;
            var value = hkmv == null ? null : hkmv.ToObject<HierarchicalKeyMultiValue>();
            if (value != null)
            {
                var list = ConvertToList(value, key);
                return list;
            }
            return null;
        }


        /// <summary>
        /// Fills in HkmvClient.ControlPlaneId and forwards depth and limit to the four-argument
        /// overload.
        /// </summary>
        public DataStoreClient.hkmv GetKeyValue(string key, int depth, int limit = 100)
        {
            return GetKeyValue(HkmvClient.ControlPlaneId, key, depth, limit);
        }
    }
}
