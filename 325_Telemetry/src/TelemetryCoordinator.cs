/*
 * Runs one collect-and-deliver pass. A TriggerEventArgs becomes a PackageContext, and a Packager
 * is composed through MEF from this assembly and checked. The data is then written to a target
 * file, streamed, or collected and uploaded as a bundle. Upload tokens come from GetUploadToken,
 * which takes the event arguments or the TokenStore in a fixed order of preference, and no token
 * is fetched for Ceip collections. Public synchronous entry points build the event arguments and
 * block on the async workers, and saved zip bundles can be re-sent by reading their two JSON
 * entries back into a context.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Runtime;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Threading;
using Telemetry.TokenStorage;
using Telemetry.Communication;
using Telemetry.Resource;
using Telemetry.HeaderGeneration;

namespace Telemetry
{
    public class TelemetryCoordinator
    {
        /// <summary>
        /// Blocks on UploadWorker with no callback, so the whole run finishes before returning. A
        /// failed Ceip run yields null because UploadWorker swallows that failure. Any other
        /// failure surfaces from Result wrapped in an AggregateException.
        /// </summary>
        public PackageContext DoWork(
            TriggerEventArgs eventArgs)
        {
            PackageContext result = UploadWorker(eventArgs, null).Result;
            // CompactOnce applies only to the next blocking full collection, which is why
            // GC.Collect follows directly.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            return result;
        }

        /// <summary>
        /// Takes the first source present, in this order: a user token exchanged twice (user to
        /// grant, then grant to upload), a grant token from the arguments exchanged once, an upload
        /// token from the arguments used as is, a stored upload token, and a stored grant token
        /// exchanged once. Returns null when none exists. For example, arguments holding only an
        /// UploadToken win over a stored one, because that branch is checked first.
        /// </summary>
        internal async Task<string> GetUploadToken(TriggerEventArgs eventArgs)
        {
            string uploadToken = null;

            if (!string.IsNullOrEmpty(eventArgs.UserToken))
            {
                var client = new CisClient();
                string uploadGrantToken = await GetUploadGrantTokenAsync(eventArgs.UserToken, client);

                uploadToken = await GetUploadTokenAsync(uploadGrantToken, client);
            }
            else if (!string.IsNullOrEmpty(eventArgs.UploadGrantToken))
            {
                var client = new CisClient();

                uploadToken = await GetUploadTokenAsync(eventArgs.UploadGrantToken, client);
            }
            else if (!string.IsNullOrEmpty(eventArgs.UploadToken))
            {
                uploadToken = eventArgs.UploadToken;
            }
            else if (TokenStore.UploadTokenExists)
            {
                uploadToken = TokenStore.UploadToken;
            }
            else if (!TokenStore.UploadTokenExists && TokenStore.UploadGrantTokenExists)
            {
                var client = new CisClient();
                string uploadGrantToken = TokenStore.UploadGrantToken;

                uploadToken = await GetUploadTokenAsync(uploadGrantToken, client);

                // The stored grant token is removed and the new upload token saved, so the next
                // call takes the stored-upload-token branch instead of exchanging again. If the
                // exchange throws, neither store write happens.
                TokenStore.DeleteUploadGrantToken();
                TokenStore.UploadToken = uploadToken;
            }

            return uploadToken;
        }

        /// <summary>
        /// Virtual, so a derived class can replace the CisClient call. The 0 fills the same second
        /// argument that NewCISToken uses for expiration.
        /// </summary>
        public virtual async Task<string> GetUploadGrantTokenAsync(string authenticationToken, CisClient client)
        {
            return await client.GetUploadGrantTokenAsync(authenticationToken, 0);
        }

        public virtual async Task<string> GetUploadTokenAsync(string uploadGrantToken, CisClient client)
        {
            return await client.GetUploadTokenAsync(uploadGrantToken);
        }

        /// <summary>
        /// Called once per run from UploadWorker before any data is collected. It runs
        /// CollectHeader and then CheckFileConflict on the same context that the later collect step
        /// fills.
        /// </summary>
        public virtual void PackagerCheck(Packager packager, PackageContext context)
        {
            packager.CollectHeader(context);
            packager.CheckFileConflict(context);
        }

        /// <summary>
        /// Dispatches a run by its arguments. A non-empty TargetFile saves to a file, and otherwise
        /// Streaming chooses StartStreamingUpload over UploadBundle. The callback gets
        /// NotifyWorkDone on success and on failure. A failed Ceip run is only written to the Ceip
        /// debug log and returns null, while any other failure is rethrown.
        /// </summary>
        internal async Task<PackageContext> UploadWorker(
            TriggerEventArgs eventArgs, 
            ICmdletCallback callback)
        {
            try
            {
                EventLogger.RaisePackageRequestedMessage(Environment.UserDomainName + "\\" + Environment.UserName);

                // The catalog covers only the executing assembly. SatisfyImportsOnce fills the
                // packager's imports without registering it for recomposition.
                var container = new CompositionContainer(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
                var packager = new Packager(callback);
                container.SatisfyImportsOnce(packager);
                var context = eventArgs.ToPackageContext();
                PackagerCheck(packager, context);

                if (!string.IsNullOrEmpty(eventArgs.TargetFile))
                {
                    SaveBundle(packager, context, callback, eventArgs);

                    if (null != callback)
                    {
                        callback.NotifyWorkDone();
                    }

                    return context;
                }
                else 
                {
                    if (eventArgs.Streaming)
                    {

                        await this.StartStreamingUpload(packager, context, callback, eventArgs);

                    }
                    else {

                        await this.UploadBundle(packager, context, callback, eventArgs);

                    }

                    if (null != callback)
                    {
                        callback.NotifyWorkDone();
                    }
                    // LastCollectionTime moves only after a Ceip stream or upload completes;
                    // saving a Ceip bundle to a file leaves it unchanged.
                    if (context.CollectType == CollectTypeEnum.Ceip)
                    {
                        CeipConfiguration.LastCollectionTime = DateTime.UtcNow;
                    }
                    return context;
                }
            }
            catch (Exception ex)
            {
                if (null != callback)
                {
                    callback.NotifyWorkDone();
                }

                // The try block's context is out of scope here, so a fresh one is built; its
                // CollectType is copied straight from eventArgs.CollectType.
                if (eventArgs.ToPackageContext().CollectType == CollectTypeEnum.Ceip)
                {
                    CeipConfiguration.DebugWrite(string.Format("Collect and upload failed, reason = {0}", ex.Message));
                }
                else {
                    // A bare throw keeps the original stack trace.
                    throw;
                }
                
            }
            // Reached only after a Ceip failure has been logged and swallowed.
            return null;
        }

        public virtual void CollectDataByType(Packager packager, PackageContext context, TriggerEventArgs eventArgs, Stream stream = null)
        {
            // The collector type and JSON flag are taken from the event arguments rather than from
            // the context.
            packager.CollectDataByType(context, null, eventArgs.CollectorType, eventArgs.SupportJSON);
        }

        public virtual void CollectData(Packager packager, PackageContext context, Stream stream = null)
        {
            packager.CollectData(context, null);
        }

        public virtual void WriteToFile(PackageManager packageManager, string filename)
        {
            packageManager.WriteToFile(filename);
        }

        /// <summary>
        /// Used only when TargetFile is set. It collects either by the requested collector type or
        /// everything, then writes the package to TargetFile through a PackageManager built on the
        /// same packager and context.
        /// </summary>
        private void SaveBundle(
            Packager packager,
            PackageContext context,
            ICmdletCallback callback,
            TriggerEventArgs eventArgs)
        {
            string filename = eventArgs.TargetFile;

            if (!string.IsNullOrEmpty(eventArgs.CollectorType))
            {
                CollectDataByType(packager, context, eventArgs);
            }
            else
            {
                CollectData(packager, context);
            }

            PackageManager packageManager = new PackageManager(packager, context, callback);

            WriteToFile(packageManager, filename);
        }

        /// <summary>
        /// Collects everything first, then resolves a token, skipping that for Ceip, which uploads
        /// with a null token. Progress is set to 10 after collection and token lookup. A non-Ceip
        /// run with no token only logs an event and a trace error and returns normally, so
        /// UploadWorker still reports the run as done.
        /// </summary>
        private async Task UploadBundle(
            Packager packager,
            PackageContext context,
            ICmdletCallback callback,
            TriggerEventArgs eventArgs)
        {
            // On this path TargetFile is null or empty, because UploadWorker sends non-empty
            // targets to SaveBundle.
            string filename = eventArgs.TargetFile;

            CollectData(packager, context);

            string uploadToken = null;

            if (context.CollectType != CollectTypeEnum.Ceip)
            {
                uploadToken = await GetUploadToken(eventArgs);
            }

            if (null != callback)
            {
                callback.UpdateProgress(10);            
            }

            // Example: a manual non-Ceip run with no token in the arguments or the TokenStore
            // leaves uploadToken null, so the else branch logs and nothing is uploaded.
            if (context.CollectType == CollectTypeEnum.Ceip || !string.IsNullOrEmpty(uploadToken))
            {
                var packageManager = new PackageManager(packager, context, callback);
                await packageManager.DoUpload(uploadToken, filename);
            }
            else
            {
                EventLogger.RaiseUploadToCISException("Upload Token is empty");
                Trace.TraceError(string.Format(Strings.UploadToCISException, "Upload Token is empty"));
            }
        }

        /// <summary>
        /// Re-sends a zip written earlier. For a target file bundle.zip it reads bundle.json as the
        /// upload header and bundle.upload.json as the params and headers, then rebuilds the
        /// context from them. The upload goes through a PackageManager built from the file path. On
        /// failure the callback is notified, the error is traced, and the exception is rethrown.
        /// </summary>
        private async Task SendSavedBundle(TriggerEventArgs eventArgs, ICmdletCallback callback)
        {
            try
            {
                string targetfile = eventArgs.TargetFile;
                string targetName = System.IO.Path.GetFileNameWithoutExtension(targetfile);

                string uploadHeaderJson;
                string headersJson;

                using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(targetfile))
                {
                    // get the UploadHeader
                    var headerEntry = archive.GetEntry(targetName + ".json");
                    // A missing entry raises FileNotFoundException naming that entry; the catch
                    // below rethrows it.
                    if (headerEntry == null)
                        throw new FileNotFoundException("Tuple Json file not found in the saved bundle", targetName + ".json");

                    using (StreamReader reader = new StreamReader(headerEntry.Open()))
                    {
                        uploadHeaderJson = reader.ReadToEnd();
                    }

                    // get the context
                    var headerEntry2 = archive.GetEntry(targetName + ".upload.json");
                    if (headerEntry2 == null)
                        throw new FileNotFoundException("Context Json file not found in the saved bundle", targetName + ".upload.json");

                    using (StreamReader reader = new StreamReader(headerEntry2.Open()))
                    {
                        headersJson = reader.ReadToEnd();
                    }
                }

                // The second entry must be a JSON object of string-to-string objects with "params"
                // and "headers" keys, and "headers" must contain "pk". A missing key throws
                // KeyNotFoundException.
                Dictionary<string, Dictionary<string, string>> dic = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(headersJson);
                PackageContext context = PackageContext.createContextFromSavedFile(dic["params"]);

                // The bundle becomes Ceip only when its pk header equals the configured Ceip
                // product key, ignoring case. The event arguments' CollectType plays no part in
                // this method.
                if (Configuration.Current.CEIPProductKey.Equals(dic["headers"]["pk"], StringComparison.InvariantCultureIgnoreCase))
                {
                    context.CollectType = CollectTypeEnum.Ceip;
                }
                context.Header = JsonConvert.DeserializeObject<Header>(uploadHeaderJson);

                PackageManager packageManager = new PackageManager(targetfile, context, callback);

                // A non-Ceip bundle with no resolvable token returns without uploading and without
                // logging.
                if (context.CollectType != CollectTypeEnum.Ceip)
                {
                    string uploadToken = await GetUploadToken(eventArgs);

                    if (!string.IsNullOrEmpty(uploadToken))
                    {
                        await DoUploadAsync(packageManager, uploadToken, null);                        
                    }
                }
                else
                {
                    await DoUploadAsync(packageManager, null, null);
                }
            }
            catch (Exception e)
            {
                if (null != callback)
                {
                    callback.NotifyWorkDone();
                }
                Trace.TraceError("Upload Error: " + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Virtual wrapper over PackageManager.DoUpload for saved bundles; uploadToken is null for
        /// Ceip bundles.
        /// </summary>
        public virtual async Task DoUploadAsync(PackageManager packageManager, string uploadToken, string path)
        {
            await packageManager.DoUpload(uploadToken, null);
        }

        /// <summary>
        /// Unlike UploadBundle, nothing is collected here and a missing token does not stop the
        /// call. The possibly null token goes to the streaming client along with the packager and
        /// context. The client is built with the callback, and a failure is added to the context
        /// journal before being rethrown.
        /// </summary>
        private async Task StartStreamingUpload(
            Packager packager,
            PackageContext context,
            ICmdletCallback callback,
            TriggerEventArgs eventArgs)
        {
            string uploadToken = null;

            if (context.CollectType != CollectTypeEnum.Ceip)
            {
                uploadToken = await GetUploadToken(eventArgs);
            }

            if (null != callback)
            {
                callback.UpdateProgress(10);
            }

            try
            {
                var client = new CisClient(callback);
                // CancellationToken.None means nothing can cancel the stream once started.
                await DoUploadStreamAsync(uploadToken, packager, context, CancellationToken.None, client);
            }
            catch (Exception e)
            {
                context.Journal.AddMessage("Upload Error:", e.ToString());
                throw;
            }
        }

        public virtual async Task<string> DoUploadStreamAsync(
            string uploadToken,
            Packager packager,
            PackageContext context,
            CancellationToken ct,
            CisClient client)
        {
            // The returned string is discarded by StartStreamingUpload.
            return await client.DoUploadStreamAsync(uploadToken, packager, context, CancellationToken.None);
        }

        /// <summary>
        /// Synchronous entry for manual runs that copies its parameters into TriggerEventArgs.
        /// Because Reason is Manual, ToPackageContext adds no Reason entry, and CollectType is not
        /// set. Wait rethrows a non-Ceip failure wrapped in AggregateException.
        /// </summary>
        public void StartUpload(
            ICmdletCallback callback,
            string uploadToken,
            string[] inputPath,
            string[] fileOutputPath,
            string name,
            string description,
            DateTime incidentTime,
            string srNumber,
            string targetFile,
            string uploadHeader,
            string appendHeaders,
            string collect,
            bool streaming,
            bool parallelCollection,
            string collectorType,
            bool supportJson = false)
        {
            TriggerEventArgs eventArgs = new TriggerEventArgs
            {
                Description = description,
                Name = name,
                IncidentTime = incidentTime,
                UploadToken = uploadToken,
                InputPath = inputPath,
                OutputPath = fileOutputPath,
                TargetFile = targetFile,
                SRNumber = srNumber,
                Reason = UploadReasonEnum.Manual,
                UploadHeader = uploadHeader,
                AppendHeaders = appendHeaders,
                Collect = collect,
                Streaming = streaming,
                ParallelCollection = parallelCollection,
                CollectorType = collectorType,
                SupportJSON = supportJson
            };

            Task work = UploadWorker(eventArgs, callback);

            work.Wait();
        }

        /// <summary>
        /// Moves the token one step per pass (Identity to UploadGrant to Upload) until its type is
        /// no longer below targetTokenType. A token already at or past the target is returned
        /// unchanged. Example: Identity to UploadGrant makes one call with the given expiration.
        /// Identity to Upload makes two, the grant with 0 and the upload exchange with the given
        /// expiration.
        /// </summary>
        public static string NewCISToken(
            string token,
            TokenTypeEnum tokenType,
            TokenTypeEnum targetTokenType,
            int expiration = 0)
        {
            string resultToken = token;
            TokenTypeEnum resultTokenType = tokenType;
            CisClient client = new CisClient();

            while (resultTokenType < targetTokenType)
            {
                // Returns null when a step would start from an empty token, or when the token is
                // already Upload but still below the target.
                if (String.IsNullOrEmpty(resultToken) || resultTokenType == TokenTypeEnum.Upload)
                {
                    return null;
                }

                if (resultTokenType == TokenTypeEnum.Identity)
                {
                    var task = targetTokenType == TokenTypeEnum.UploadGrant
                        ? client.GetUploadGrantTokenAsync(resultToken, expiration)
                        : client.GetUploadGrantTokenAsync(resultToken, 0);
                    task.Wait();
                    resultToken = task.Result;
                    resultTokenType = TokenTypeEnum.UploadGrant;
                }
                else if (resultTokenType == TokenTypeEnum.UploadGrant)
                {
                    var task = client.GetUploadTokenAsync(resultToken, expiration);
                    task.Wait();
                    resultToken = task.Result;
                    resultTokenType = TokenTypeEnum.Upload;
                }
            }

            return resultToken;
        }

        /// <summary>
        /// A null or empty token is ignored; otherwise the call blocks until the revoke request
        /// completes.
        /// </summary>
        public static void RevokeToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            CisClient client = new CisClient();
            client.RevokeTokenAsync(token).Wait();
        }

        /// <summary>
        /// On success the callback is notified here. On failure the inner SendSavedBundle has
        /// already notified it and Wait throws AggregateException, so this notification is skipped.
        /// </summary>
        public void SendSavedBundle(
            ICmdletCallback callback,
            string uploadToken,
            string targetFile)
        {
            TriggerEventArgs eventArgs = new TriggerEventArgs
            {
                UploadToken = uploadToken,
                TargetFile = targetFile,
                SendSavedBundle = true
            };

            Task work = SendSavedBundle(eventArgs, callback);

            work.Wait();

            if (null != callback)
            {
                callback.NotifyWorkDone();
            }
        }


        /// <summary>
        /// CollectType on these arguments does not make the resend Ceip; SendSavedBundle decides
        /// that from the bundle's pk header. No token is supplied, so a non-Ceip bundle falls back
        /// to the TokenStore.
        /// </summary>
        public void SendSavedCeipBundle(
        ICmdletCallback callback, 
        string path)
        {
            TriggerEventArgs eventArgs = new TriggerEventArgs
            {
                TargetFile = path,
                SendSavedBundle = true,
                CollectType = CollectTypeEnum.Ceip
            };

            Task work = SendSavedBundle(eventArgs, callback);
            work.Wait();

            if (null != callback)
            {
                callback.NotifyWorkDone();
            }
        }

        /// <summary>
        /// A Ceip run through UploadWorker: no token is fetched and failures are swallowed there,
        /// so Wait returns normally even when collection fails. A non-empty targetFile saves to
        /// that file instead of uploading.
        /// </summary>
        public void StartCeipBundle(
            ICmdletCallback callback,
            string targetFile,
            string collect,
            bool streaming,
            bool parallelCollection
            )
        {
            TriggerEventArgs eventArgs = new TriggerEventArgs
            {
                TargetFile = targetFile,
                Collect = collect,
                Streaming = streaming,
                ParallelCollection = parallelCollection,
                CollectType = CollectTypeEnum.Ceip,
                Reason = UploadReasonEnum.Manual
            };
            Task work = UploadWorker(eventArgs, callback);
            work.Wait();
        }

    }
}
