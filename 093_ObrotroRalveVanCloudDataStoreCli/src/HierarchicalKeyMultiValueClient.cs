using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    /// <summary>
    /// The interface to perform hierarchical key multi-value operations from a control plane service
    /// </summary>
    public sealed class HierarchicalKeyMultiValueClient : DataStoreClientBase
    {
        /// <summary>
        /// All key operations are routed under this prefix, and the key path is appended with its
        /// slashes trimmed.
        /// </summary>
        private const string KeyPrefix = "/api/hkmv/";
        private string m_CwcRoutingTemplate;

        /// <summary>
        /// Creates a hierarchical key multi-value client for when running in a control plane service.
        /// </summary>
        /// <param name="logger">The logger instance to log to.</param>
        public HierarchicalKeyMultiValueClient(ILogInstance logger = null) : base(logger)
        {
        }

        /// <summary>
        /// Creates a hierarchical key multi-value client.
        /// </summary>
        /// <param name="serviceUri">The uri for the service to invoke.</param>
        /// <param name="controlPlaneId">The control plane id to invoke.</param>
        /// <param name="logger">The logger instance to log to.</param>
        public HierarchicalKeyMultiValueClient(string serviceUri, string controlPlaneId, ILogInstance logger = null) : base(serviceUri, controlPlaneId, logger)
        {
        }

        /// <summary>
        /// Creates a hierarchical key multi-value client.
        /// </summary>
        /// <param name="serviceUri">The uri for the service to invoke.</param>
        /// <param name="controlPlaneId">The control plane id to invoke.</param>
        /// <param name="profileName">The name of the client credentials profile used for client authentication.</param>
        /// <param name="logger">The logger instance to log to.</param>
        public HierarchicalKeyMultiValueClient(string serviceUri, string controlPlaneId, string profileName, ILogInstance logger = null) : base(serviceUri, controlPlaneId, profileName, logger)
        {
        }

        /// <summary>
        /// Creates a hierarchical key multi-value client.
        /// </summary>
        /// <param name="serviceUri">The uri for the service to invoke.</param>
        /// <param name="controlPlaneId">The control plane id to invoke.</param>
        /// <param name="credentials">The CWC credentials for the service to invoke.</param>
        /// <param name="logger">The logger instance to log to.</param>
        public HierarchicalKeyMultiValueClient(string serviceUri, string controlPlaneId, CWCCredentials credentials, ILogInstance logger = null) : base(serviceUri, controlPlaneId, credentials, logger)
        {
        }

        /// <summary>
        /// Creates a hierarchical key multi-value client.
        /// </summary>
        /// <param name="serviceUri">The uri for the service to invoke.</param>
        /// <param name="credentials">The CWC credentials for the service to invoke.</param>
        /// <param name="logger">The logger instance to log to.</param>
        public HierarchicalKeyMultiValueClient(string serviceUri, CWCCredentials credentials, ILogInstance logger = null) : base(serviceUri, credentials, logger)
        {
        }

        /// <summary>
        /// Gets a secret object.
        /// </summary>
        /// <param name="keyPath">The object key path to get the secret from.</param>
        /// <param name="secretName">The name of the secret.</param>
        /// <returns>The secret object.</returns>
        public Task<HierarchicalKeyMultiValueSecret> GetSecretAsync(string keyPath,
            string secretName)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(secretName))
            {
                throw new ArgumentNullException("secretName", "An secret name needs to be specified");
            }

            // The secret is addressed by the key path in the url plus OperationScope=Secret and
            // SecretName.
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Secret" },
                { "SecretName", secretName }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<HierarchicalKeyMultiValueSecret>(Method.GET, request, null, null, parameters);
        }

        /// <summary>
        /// Gets all secrets under an object.
        /// </summary>
        /// <param name="keyPath">The object key path to get the secrets from.</param>
        /// <param name="skip">The number of secrets to skip.</param>
        /// <param name="limit">The maximum number of secrets to retrieve.</param>
        /// <returns>The list of secret objects.</returns>
        public async Task<IList<HierarchicalKeyMultiValueSecret>> GetSecretsAsync(string keyPath, int skip = 0, int limit = 100)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            // Skip and Limit page through the secrets, 100 per page by default. For example,
            // skip=100 with limit=100 returns the second page.
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Secret" },
                { "Skip", skip },
                { "Limit", limit }
            };

            var secrets = await DataStoreClient.DoHttpCall<IList<HierarchicalKeyMultiValueSecret>>(Method.GET, request, null, null, parameters);

            // A null response becomes an empty array, so callers can enumerate the result without
            // a null check.
            return secrets ?? new HierarchicalKeyMultiValueSecret[] { }; // never return null
        }

        /// <summary>
        /// Creates a secret object.
        /// </summary>
        /// <param name="keyPath">The object key path to create the secret into.</param>
        /// <param name="secretName">The name of the secret.</param>
        /// <param name="value">The value of the secret.</param>
        /// <returns>The created secret</returns>
        public Task<HierarchicalKeyMultiValueSecret> UpsertSecretAsync(string keyPath,
            string secretName,
            string value)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(secretName))
            {
                throw new ArgumentNullException("secretName", "A secret name needs to be specified");
            }

            // An empty secret value is rejected as well as a null one.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value", "A secret value needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Secret" },
                { "SecretName", secretName }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<HierarchicalKeyMultiValueSecret>(Method.PUT, request, null, null, parameters, value, DataFormat.Text);
        }

        /// <summary>
        /// Deletes a secret object.
        /// </summary>
        /// <param name="keyPath">The object key path of the secret being deleted.</param>
        /// <param name="secretName">The name of the secret.</param>
        /// <returns>The deleted secret object.</returns>
        public Task<HierarchicalKeyMultiValueSecret> DeleteSecretAsync(string keyPath,
            string secretName)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(secretName))
            {
                throw new ArgumentNullException("secretName", "A secret name needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Secret" },
                { "SecretName", secretName }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<HierarchicalKeyMultiValueSecret>(Method.DELETE, request, null, null, parameters);
        }

        /// <summary>
        ///  Gets all attachments under an object.
        /// </summary>
        /// <param name="keyPath">The object key path to get the attachments from.</param>
        /// <returns>The list of attachment objects.</returns>
        public async Task<IList<HierarchicalKeyMultiValueAttachment>> GetAttachmentsAsync(string keyPath)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            // This parameter name is lowercase, unlike the "OperationScope" spelling used by every
            // other attachment call.
            var parameters = new Dictionary<string, object>
            {
                { "operationScope", "Attachment" }
            };

            var attachments = await DataStoreClient.DoHttpCall<IList<HierarchicalKeyMultiValueAttachment>>(Method.GET, request, null, null, parameters);

            return attachments ?? new HierarchicalKeyMultiValueAttachment[] { }; // never return null
        }

        /// <summary>
        /// Deletes an attachment object.
        /// </summary>
        /// <param name="keyPath">The object key path of the attachment being deleted.</param>
        /// <param name="attachmentName">The name of the attachment.</param>
        /// <returns>The deleted attachment object.</returns>
        public Task<IList<HierarchicalKeyMultiValueAttachment>> DeleteAttachmentAsync(string keyPath,
            string attachmentName)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(attachmentName))
            {
                throw new ArgumentNullException("attachmentName", "An attachment name needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Attachment" },
                { "AttachmentName", attachmentName }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<IList<HierarchicalKeyMultiValueAttachment>>(Method.DELETE, request, null, null, parameters);
        }

        /// <summary>
        /// Uploads an attachment from a file.
        /// </summary>
        /// <param name="keyPath">The object key path to create the attachment into.</param>
        /// <param name="attachmentName">The name of the attachment.</param>
        /// <param name="localFileName">The name of the file containing the attachment contents.</param>
        /// <param name="contentType">MIME type of the attachment.</param>
        /// <returns>The created attachment object.</returns>
        public Task<HierarchicalKeyMultiValueAttachment> UpsertAttachmentAsync(string keyPath,
            string attachmentName,
            string localFileName,
            string contentType)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(attachmentName))
            {
                throw new ArgumentNullException("attachmentName", "An attachment name needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Attachment" },
                { "AttachmentName", attachmentName },
                { "ContentType", contentType }
            };

            // contentType is not validated and is passed both as a parameter and to the upload
            // itself.
            return DataStoreClient.DoFileUploadAsync<HierarchicalKeyMultiValueAttachment>(Method.POST, request, localFileName, contentType, parameters);
        }

        /// <summary>
        /// Uploads an attachment from a stream.
        /// </summary>
        /// <param name="keyPath">The object key path to create the attachment into.</param>
        /// <param name="attachmentName">The name of the attachment.</param>
        /// <param name="stream">The stream containing the attachment contents.</param>
        /// <param name="contentType">MIME type of the attachment.</param>
        /// <returns>The created attachment object.</returns>
        public Task<HierarchicalKeyMultiValueAttachment> UpsertAttachmentAsync(string keyPath,
            string attachmentName,
            Stream stream,
            string contentType)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(attachmentName))
            {
                throw new ArgumentNullException("attachmentName", "An attachment name needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Attachment" },
                { "AttachmentName", attachmentName },
                { "ContentType", contentType }
            };

            // The attachment name is also passed as the upload's file name, because a stream
            // carries no name of its own.
            return DataStoreClient.DoFileUploadAsync<HierarchicalKeyMultiValueAttachment>(Method.POST, request, attachmentName, stream, contentType, parameters);
        }

        /// <summary>
        /// Downloads an attachment to a stream.
        /// </summary>
        /// <param name="keyPath">The object key path of the attachment being downloaded.</param>
        /// <param name="attachmentName">The name of the attachment.</param>
        /// <param name="stream">The stream to write the attachment contents to.</param>
        /// <returns>True if the operation succeeded, false otherwise.</returns>
        public async Task<bool> GetAttachmentAsync(string keyPath,
            string attachmentName,
            Stream stream)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(attachmentName))
            {
                throw new ArgumentNullException("attachmentName", "An attachment name needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Attachment" },
                { "AttachmentName", attachmentName }
            };

            // The caller owns the stream. It is written to but not disposed here.
            return await DataStoreClient.DoFileDownloadAsync(Method.GET, request, parameters, stream);
        }

        /// <summary>
        /// Downloads an attachment to a file.
        /// </summary>
        /// <param name="keyPath">The object key path of the attachment being downloaded.</param>
        /// <param name="attachmentName">The name of the attachment.</param>
        /// <param name="localFileName">The name of the file to write the attachment contents to.</param>
        /// <returns>True if the operation succeeded, false otherwise.</returns>
        public async Task<bool> GetAttachmentAsync(string keyPath,
            string attachmentName,
            string localFileName)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                throw new ArgumentNullException("keyPath", "A key path needs to be specified");
            }

            if (string.IsNullOrEmpty(attachmentName))
            {
                throw new ArgumentNullException("attachmentName", "An attachment name needs to be specified");
            }

            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "OperationScope", "Attachment" },
                { "AttachmentName", attachmentName }
            };

            // File.Create creates or overwrites the local file before the download starts, so a
            // failed download can leave an empty or partial file. The using block closes the file
            // after the awaited download completes.
            using (var writer = File.Create(localFileName))
            {
                return await DataStoreClient.DoFileDownloadAsync(Method.GET, request, parameters, writer);
            }
        }
        
        /// <summary>
        /// Gets the contents of the hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to return the contents of.</param>
        /// <param name="limit">The limiting number of values under the key to return.</param>
        /// <param name="skip">Used for calling with the next record to be returned in a paginated set based on the input limit.</param>
        /// <param name="depth">The amount of hierarchy to retrieve (-1 for full depth, 0 for only retrieve the current key path with no children).</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <param name="valuesToReturn">A comma-delimited list of specified values to return. If this set is not specified, all values will be returned.</param>
        /// <returns>The hierarchical key multi-value object.</returns>
        public HierarchicalKeyMultiValue Get(string keyPath, int limit = 100, int skip = 0, int depth = 1,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard,
            string[] valuesToReturn = null)
        {
            // Uses the same paging and depth defaults as GetAsync: limit 100, skip 0 and depth 1,
            // so only direct children are returned.
            return Get<HierarchicalKeyMultiValue>(keyPath, limit, skip, depth, outputFormat, valuesToReturn);
        }

        /// <summary>
        /// Gets the contents of the hierarchical key multi-value object.
        /// </summary>
        /// <typeparam name="T">The expected type returned.</typeparam>
        /// <param name="keyPath">The key path to return the contents of.</param>
        /// <param name="limit">The limiting number of values under the key to return.</param>
        /// <param name="skip">Used for calling with the next record to be returned in a paginated set based on the input limit.</param>
        /// <param name="depth">The amount of hierarchy to retrieve (-1 for full depth, 0 for only retrieve the current key path with no children).</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <param name="valuesToReturn">A comma-delimited list of specified values to return. If this set is not specified, all values will be returned.</param>
        /// <returns>The hierarchical key multi-value object.</returns>
        public T Get<T>(string keyPath, int limit = 100, int skip = 0, int depth = 1, 
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard,
            string[] valuesToReturn = null)
        {
            // Blocks on the async call and converts the dynamic result with ToObject<T>. A null
            // response yields default(T), so for a reference type the caller gets null rather than
            // an exception.
            dynamic obj = GetAsync(keyPath, limit, skip, depth, outputFormat, valuesToReturn).Result;
            return obj?.ToObject<T>() ?? default(T);
        }

        /// <summary>
        /// Gets a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to return the contents of.</param>
        /// <param name="limit">The limiting number of values under the key to return.</param>
        /// <param name="skip">Used for calling with the next record to be returned in a paginated set based on the input limit.</param>
        /// <param name="depth">The amount of hierarchy to retrieve (-1 for full depth, 0 for only retrieve the current key path with no children).</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <param name="valuesToReturn">A comma-delimited list of specified values to return. If this set is not specified, all values will be returned.</param>
        /// <returns>The hierarchical key multi-value object.</returns>
        public Task<dynamic> GetAsync(string keyPath, int limit = 100, int skip = 0, int depth = 1,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard,
            string[] valuesToReturn = null)
        {
            // Leading and trailing slashes are trimmed so the key joins cleanly onto the prefix.
            // For example, "/a/b/" becomes "/api/hkmv/a/b". Unlike the secret and attachment
            // methods, a null keyPath is not checked here and throws NullReferenceException at
            // Trim.
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "outputFormat", outputFormat },
                { "Limit", limit },
                { "Skip", skip },
                { "Depth", depth }
            };

            // ValuesToReturn is sent only when given, because leaving it out makes the server
            // return all values.
            if (valuesToReturn != null)
            {
                parameters.Add("ValuesToReturn", valuesToReturn);
            }

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.GET, request, null, null, parameters);
        }

        /// <summary>
        /// Gets the contents of all hierarchical key multi-value objects under a key
        /// </summary>
        /// <param name="keyPath">The key path to return the contents of.</param>
        /// <param name="limit">The limiting number of values under the key to return.</param>
        /// <param name="skip">Used for calling with the next record to be returned in a paginated set based on the input limit.</param>
        /// <param name="depth">The amount of hierarchy to retrieve (-1 for full depth, 0 for only retrieve the current key path with no children).</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <param name="valuesToReturn">A comma-delimited list of specified values to return. If this set is not specified, all values will be returned.</param>
        /// <returns>The hierarchical key multi-value object.</returns>
        public Task<dynamic> EnumerateAsync(string keyPath, int limit = 100, int skip = 0, int depth = 1,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard,
            string[] valuesToReturn = null)
        {
            // This builds the same request as GetAsync, so the two methods currently differ only
            // in name.
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "outputFormat", outputFormat },
                { "Limit", limit },
                { "Skip", skip },
                { "Depth", depth }
            };

            if (valuesToReturn != null)
            {
                parameters.Add("ValuesToReturn", valuesToReturn);
            }

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.GET, request, null, null, parameters);
        }


        /// <summary>
        /// Gets multiple hierarchical key multi-value objects in a single call
        /// </summary>
        /// <typeparam name="T">The expected type returned</typeparam>
        /// <param name="queryParams">The list of key path(s) to query</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The list of json objects representing the queryParams</returns>
        public T BulkGet<T>(IList<BulkQueryParams> queryParams, HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            dynamic obj = BulkGetAsync(queryParams, outputFormat).Result;
            return obj?.ToObject<T>() ?? default(T);
        }

        /// <summary>
        /// Gets multiple hierarchical key multi-value objects in a single call
        /// </summary>
        /// <param name="queryParams">The list of key path(s) to query</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The list of json objects representing the queryParams</returns>
        public Task<dynamic> BulkGetAsync(IList<BulkQueryParams> queryParams, HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            // The prefix is trimmed on both sides before "_batch" is added. This gives
            // "api/hkmv_batch", with no slash between "hkmv" and "_batch" and no leading slash.
            var request = KeyPrefix.Trim(new[] { '/' }) + "_batch";

            var parameters = new Dictionary<string, object>
            {
                { "outputFormat", outputFormat }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.POST, request, null, null, parameters, queryParams);
        }

        /// <summary>
        /// Sets a symbolic link.
        /// </summary>
        /// <param name="keyPath">The key path to set.</param>
        /// <param name="symlinkTarget">The target of the symbolic link to set.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial updated data.</returns>
        public T SetSymbolicLink<T>(string keyPath, string symlinkTarget,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            dynamic obj = SetSymbolicLinkAsync(keyPath, symlinkTarget, outputFormat).Result;
            return obj?.ToObject<T>() ?? default(T);
        }

        /// <summary>
        /// Sets a symbolic link.
        /// </summary>
        /// <param name="keyPath">The key path to set.</param>
        /// <param name="symlinkTarget">The target of the symbolic link to set.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial updated data.</returns>
        public Task<dynamic> SetSymbolicLinkAsync(string keyPath, string symlinkTarget,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            // The PUT sends an empty object as the body together with IsSymbolicLink=true. The
            // link target travels only in the SymlinkTargetKey parameter.
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "SymlinkTargetKey", symlinkTarget },
                { "IsSymbolicLink", true },
                { "outputFormat", outputFormat }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.PUT, request, null, null, parameters, new { });
        }

        /// <summary>
        /// Sets a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to set.</param>
        /// <param name="data">The data to set.</param>
        /// <param name="encrypt">Boolean flag to decide whether to encrypt the data.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial updated data.</returns>
        public HierarchicalKeyMultiValue Set(string keyPath, object data, bool encrypt = false,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            return Set<HierarchicalKeyMultiValue>(keyPath, data, encrypt, outputFormat);
        }

        /// <summary>
        /// Sets a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to set.</param>
        /// <param name="data">The data to set.</param>
        /// <param name="encrypt">Boolean flag to decide whether to encrypt the data.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial updated data.</returns>
        public T Set<T>(string keyPath, object data, bool encrypt = false,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            dynamic obj = SetAsync(keyPath, data, encrypt, outputFormat).Result;
            return obj?.ToObject<T>() ?? default(T);
        }

        /// <summary>
        /// Sets a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to set.</param>
        /// <param name="data">The data to set.</param>
        /// <param name="encrypt">Boolean flag to decide whether to encrypt the data.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial updated data.</returns>
        public Task<dynamic> SetAsync(string keyPath, object data, bool encrypt = false,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "Encrypt", encrypt },
                { "IsSymbolicLink", false },
                { "outputFormat", outputFormat }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.PUT, request, null, null, parameters, data);
        }

        /// <summary>
        /// Patches a hierarchical key multi-value object from within a control plane service.
        /// </summary>
        /// <param name="keyPath">The key path to set.</param>
        /// <param name="valueAndConditions">The value and conditions to apply.</param>
        /// <param name="arrayHandling">The behavior the server should carry out when merging arrays.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial updated data.</returns>
        public T Patch<T>(string keyPath, PatchValueAndConditionsParams valueAndConditions, MergeArrayHandling arrayHandling,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            dynamic obj = PatchAsync(keyPath, valueAndConditions, arrayHandling, outputFormat).Result;
            return obj?.ToObject<T>() ?? default(T);
        }

        /// <summary>
        /// Patches a hierarchical key multi-value object from within a control plane service.
        /// </summary>
        /// <param name="keyPath">The key path to set.</param>
        /// <param name="valueAndConditions">The value and conditions to apply.</param>
        /// <param name="arrayHandling">The behavior the server should carry out when merging arrays.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial updated data.</returns>
        public Task<dynamic> PatchAsync(string keyPath, PatchValueAndConditionsParams valueAndConditions, MergeArrayHandling arrayHandling = MergeArrayHandling.Merge,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "arrayHandling", arrayHandling },
                { "outputFormat", outputFormat }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.PATCH, request, null, null, parameters, valueAndConditions);
        }

        /// <summary>
        /// Deletes values from a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to delete.</param>
        /// <param name="valuesToDelete">The value paths in keyPath to delete.</param>
        /// <param name="conditions">The conditions that need to be met for the values to be deleted.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial data remaining after deleting the values.</returns>
        public T DeleteValues<T>(string keyPath, string[] valuesToDelete, string conditions,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            dynamic obj = DeleteValuesAsync(keyPath, valuesToDelete, conditions, outputFormat).Result;
            return obj?.ToObject<T>() ?? default(T);
        }

        /// <summary>
        /// Deletes values from a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to delete.</param>
        /// <param name="valuesToDelete">The value paths in keyPath to delete.</param>
        /// <param name="conditions">The conditions that need to be met for the values to be deleted.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The partial data remaining after deleting the values.</returns>
        public Task<dynamic> DeleteValuesAsync(string keyPath, string[] valuesToDelete, string conditions = null,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "DeleteEntireKey", false },
                { "Conditions", conditions },
                { "outputFormat", outputFormat }
            };

            // When valuesToDelete is null the parameter is simply left out, and the request still
            // goes out with DeleteEntireKey=false.
            if (valuesToDelete != null)
            {
                parameters.Add("ValuesToDelete", valuesToDelete);
            }

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.DELETE, request, null, null, parameters);
        }

        /// <summary>
        /// Deletes a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to delete.</param>
        /// <param name="recursive">Boolean flag to indicate recursively in nature.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The data that was deleted.</returns>
        public HierarchicalKeyMultiValue Delete(string keyPath, bool recursive,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            return Delete<HierarchicalKeyMultiValue>(keyPath, recursive, outputFormat);
        }

        /// <summary>
        /// Deletes a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to delete.</param>
        /// <param name="recursive">Boolean flag to indicate recursively in nature.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The data that was deleted.</returns>
        public T Delete<T>(string keyPath, bool recursive,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            dynamic obj = DeleteAsync(keyPath, recursive, outputFormat).Result;
            return obj?.ToObject<T>() ?? default(T);
        }

        /// <summary>
        /// Deletes a hierarchical key multi-value object.
        /// </summary>
        /// <param name="keyPath">The key path to delete.</param>
        /// <param name="recursive">Boolean flag to indicate recursively in nature.</param>
        /// <param name="outputFormat">The output format for the key</param>
        /// <returns>The data that was deleted.</returns>
        public Task<dynamic> DeleteAsync(string keyPath, bool recursive,
            HierarchicalKeyMultiValueKeyOutputFormat outputFormat = HierarchicalKeyMultiValueKeyOutputFormat.Standard)
        {
            var request = KeyPrefix + keyPath.Trim(new[] { '/' });

            var parameters = new Dictionary<string, object>
            {
                { "DeleteEntireKey", true },
                { "Recursive", recursive },
                { "outputFormat", outputFormat }
            };

            // access the data store.
            return DataStoreClient.DoHttpCall<dynamic>(Method.DELETE, request, null, null, parameters);
        }

        /// <summary>
        /// Diagnostics API to determine that the service is working.
        /// </summary>
        /// <returns>Pong</returns>
        public string Ping()
        {
            // The call blocks on .Result, so a failure surfaces as an AggregateException wrapping
            // the original error. This also applies to every synchronous wrapper below.
            return DataStoreClient.DoHttpCall<string>(Method.GET, "/api/Ping", null, null).Result;
        }

        /// <summary>
        /// Gets the service bus connection details of the control plane this should be used to manage the agent instance with.
        /// </summary>
        /// <returns>The service bus connection for this control plane</returns>
        public Dictionary<string, string> GetServiceBusConnection()
        {
            // A separate RestClient is built because the service bus details come from the
            // agenthub service rather than the data store. It reuses this client's control plane
            // id, customer id and credentials.
            var requestClient = new RestClient(GetCWCServiceUri("agenthub"), ControlPlaneId, CustomerId, null, null, null, Credentials);
            return requestClient.DoHttpCall<Dictionary<string, string>>(Method.GET, "/ServiceBusConnection", null, null).Result;
        }

        /// <summary>
        /// Builds the base uri of another service from the cached routing template, filling in the
        /// service name and this client's customer id.
        /// </summary>
        private string GetCWCServiceUri(string service)
        {
            // The template is fetched once per client instance and then cached in the field. A
            // null result is not cached, so a later call fetches again.
            if (m_CwcRoutingTemplate == null)
            {
                m_CwcRoutingTemplate = GetCWCRoutingTemplate();
            }

            return GenerateServiceUri(m_CwcRoutingTemplate, service, CustomerId);
        }

        /// <summary>
        /// Reads the "routingTemplateUri" value stored under the control plane's cwc service key in
        /// this same data store. If the key or its Values are missing the result is null, but if
        /// Values exists without that entry the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private string GetCWCRoutingTemplate()
        {
            // The path has no leading slash, and GetAsync trims slashes anyway, so this resolves
            // to "/api/hkmv/controlplanes/{id}/services/cwc". It uses the default limit, skip and
            // depth of GetAsync.
            var result = GetAsync($"controlplanes/{ControlPlaneId}/services/cwc").Result;
            return result?.Values?.ToObject<Dictionary<string, string>>()["routingTemplateUri"];
        }
        
        /// <summary>
        /// Generate the base service Uri from the template
        /// </summary>
        private static string GenerateServiceUri(string format, string service, string customer)
        {
            if (customer != null)
            {
                format = format.Replace("[customer]", customer);
            }

            if (service != null)
            {
                format = format.Replace("[service]", service);
            }

            return format;
        }
    }
}
