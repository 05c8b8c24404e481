/*
 * Upgrade steps run by the installer engine. Each is a static method that takes the Engine and
 * passes results through its string PropertyStore, so one step can leave state that a later step
 * or the surrounding setup reads. Paired steps share state this way and must run in order:
 * SuspendBlockingServices serializes the stopped services for RestoreBlockingServices. Likewise,
 * BackupProblemSubDbFiles moves oversized subscription store files into an encrypted backup
 * folder, which RestoreProblemSubDbFiles decrypts back and removes. Other steps check for locked
 * files and folders, read web application folders from the framework.xml that the registry points
 * to, delete thumbs.db files, cache IIS site Web.config files and repair a service deployment.
 * Many steps log and swallow errors, some set an exit code on the engine, and the lock checks and
 * the protocol transition repair rethrow.
 */
#region #using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Deployment.WindowsInstaller;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.Core;
using Obrotro.Cxmi.PowerShell;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.InstallController;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Obrotro.DeliveryServices.InstallController.Controls;
using Obrotro.DeliveryServices.InstallController.Utilities;
using Obrotro.DeliveryServices.Install.ServerSetup.UserInterface;
using Obrotro.DeliveryServices.Install.Trolley.Tasks.ProtocolTransitionService;
using Obrotro.DeliveryServices.Install.Trolley.Tasks.WebReceiverCustomFiles;
using static Obrotro.DeliveryServices.Framework.Utilities.ServiceUtilities;

#endregion

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
   public class UpgradeTasks
   {
      #region Constants and Fields

      /// <summary>
      /// Windows service name that BackupProblemSubDbFiles stops before moving files and that
      /// RestoreProblemSubDbFiles stops temporarily while files are copied back.
      /// </summary>
      private static readonly string SubscriptionStoreServiceName = "ObrotroSubscriptionsStore";

      /// <summary>
      /// Threshold used by CanDisableServices: only an installed version strictly above this one
      /// turns on the flag passed with each IIS service stop setting.
      /// </summary>
      private static readonly Version BruinVersion = new Version("2.1.0.17");

      /// <summary>
      /// Instance class values matched against ds:class in framework.xml. GetWebAppPaths reads the
      /// deploy folders of all three, while ExtractDataFromXmlFile uses only RfWInstanceGuid.
      /// </summary>
      private const string WebApplicationInstanceGuid = "1a6f66d6-1128-4c79-ad96-a7a0589f2d58";
      private const string RfWInstanceGuid = "d1f86b08-6a5e-4552-b773-ff7a84edd904";
      private const string DACInstanceGuid = "b21f23a2-82a3-4767-ba58-3ceda2b9fe0e";

      /// <summary>
      /// XPath templates filled with an instance class value through string.Format. The first
      /// selects the DeployFolder value node of every matching instance, and the second selects the
      /// whole data element so several items can be read from it. Both need the ds prefix
      /// registered in an XmlNamespaceManager.
      /// </summary>
      private const string InstanceDeployFolderValueXpathFormat = "/ds:framework/ds:features/ds:instances/ds:instance[./ds:class='{0}']/ds:data/ds:item[./ds:name='DeployFolder']/ds:value";
      private const string InstanceDataXpathFormat = "/ds:framework/ds:features/ds:instances/ds:instance[./ds:class='{0}']/ds:data";

      /// <summary>
      /// Exit codes passed to engine.SetExitCode together with a message: UnknownServiceStopFailure
      /// when suspending services fails, and FailedToRemoveLargeSubscriptionFileFailure when a
      /// large subscription file cannot be backed up and removed.
      /// </summary>
      private const int UnknownServiceStartFailure = 8;
      private const int UnknownServiceStopFailure = 9;
      private const int FailedToRemoveLargeSubscriptionFileFailure = 10;

      /// <summary>
      /// Public keys into engine.PropertyStore. Values are strings, so booleans are stored as
      /// bool.ToString() text such as "True" or "False".
      /// </summary>
      public const string SuspendedServicesState = "UpgradeTasks.SuspendedServicesState";
      public const string AuthSDKFeatureInstalled = "UpgradeTasks.AuthSDKFeatureInstalled";
      public const string MsiUpgradeCode = "UpgradeTasks.UpgradeCode";
      public const string RequiredByMsiVersionsOlderThan = "UpgradeTasks.RequiredByMsiVersionsOlderThan";
      public const string FailurePropertyKey = "UpgradeTasks.Failure";
      public const string StoreFrontFilesInUsePropertyKey = "UpgradeTasks.StoreFrontFilesInUse";
      public const string ProcessWithFilesInUsePropertyKey = "UpgradeTasks.ProcessWithFilesInUse";
      public const string StoreFrontFoldersInUsePropertyKey = "UpgradeTasks.StoreFrontFoldersInUse";
      public const string FolderNameInUsePropertyKey = "UpgradeTasks.FolderNameInUse";
      /// <summary>
      /// Read by CanDisableServices and parsed with new Version, so a non-empty value must be a
      /// valid version string or a FormatException is thrown.
      /// </summary>
      public const string InstalledVersion = "UpgradeTasks.InstalledDeliveryServicesVersion";
      #endregion


      public static bool CanDisableServices(Engine engine)
      {
         string installedVersionString;
         bool canCloseServices = !engine.PropertyStore.TryGetValue(InstalledVersion, out installedVersionString)
                                       || String.IsNullOrEmpty(installedVersionString)
                                       || new Version(installedVersionString) > BruinVersion;
         return canCloseServices;
      }

      public static void SuspendBlockingServices(Engine engine)
      {
         CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(SuspendBlockingServices)}] Start...");
         try
         {
            // The same flag goes to all three IIS service entries added below; the entries copied
            // from BlockingServicesAndFlags keep their own flags.
            bool checkForInUse = CanDisableServices(engine);

            // The list starts with a copy of BlockingServicesAndFlags, and the collection
            // initializer appends the three IIS services after them in the order shown.
            var servicesToSuspend = new List<ServiceTemporaryStopper.StopServiceSettings>(ServiceTemporaryStopper.BlockingServicesAndFlags)
            {
               new ServiceTemporaryStopper.StopServiceSettings("w3logsvc", checkForInUse), // First logging service then web server service to prevent errors stopping logging service
               new ServiceTemporaryStopper.StopServiceSettings("W3SVC", checkForInUse),
               new ServiceTemporaryStopper.StopServiceSettings("WAS", checkForInUse)
            };

            // The stopper is built from the settings and its state is serialized straight away, so
            // the suspension outlives this call and RestoreBlockingServices can rebuild it later
            // from the property store.
            var temporaryStopper = new ServiceTemporaryStopper(
               servicesToSuspend,
               msg => CxmiLog.Instance.Write(LogCategory.Warning, $"[UpgradeTasks::{nameof(SuspendBlockingServices)}] {msg}"),
               msg => CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(SuspendBlockingServices)}] {msg}"));

            // Stored under SuspendedServicesState. RestoreBlockingServices does nothing if this
            // key is missing, so a failure before this line leaves nothing to restore.
            engine.PropertyStore[SuspendedServicesState] = temporaryStopper.Serialize();
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(SuspendBlockingServices)}] Suspended services:{Environment.NewLine}{temporaryStopper}");
         }
         catch (Exception ex)
         {
            // A failure, including a bad installed version string from CanDisableServices, becomes
            // the UnknownServiceStopFailure exit code instead of being rethrown.
            engine.SetExitCode(UnknownServiceStopFailure, ex.Message);
            CxmiLog.Instance.Write(LogCategory.Error, $"[UpgradeTasks::{nameof(SuspendBlockingServices)}] Failed to suspend services.{Environment.NewLine}{ex}");
         }
      }

      /// <summary>
      /// Undoes SuspendBlockingServices using the serialized state it left in the property store.
      /// It must run after that step, and running it twice only logs, because the key is removed
      /// once the services are restored.
      /// </summary>
      public static void RestoreBlockingServices(Engine engine)
      {
         CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] Start...");
         try
         {
            string suspendedServicesState;
            if (engine.PropertyStore.TryGetValue(SuspendedServicesState, out suspendedServicesState))
            {
               CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] Found services to restore...");
               var temporaryStopper = ServiceTemporaryStopper.Deserialize(
                  suspendedServicesState,
                  msg => CxmiLog.Instance.Write(LogCategory.Warning, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] {msg}"),
                  msg => CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] {msg}"));

               CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] Restoring Services{Environment.NewLine}{temporaryStopper}");
               // Disposing the rebuilt stopper is what restores the services. The key is removed
               // only after this returns, so if it throws, the state stays in the store.
               temporaryStopper.Dispose();
               CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] Services Restored");

               engine.PropertyStore.Remove(SuspendedServicesState);
            }
            else
            {
               CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] No Services to Restore");
            }
         }
         catch (Exception ex)
         {
            // Errors are only logged and no exit code is set, so a failed restore does not fail
            // the engine here.
            CxmiLog.Instance.Write(LogCategory.Error, $"[UpgradeTasks::{nameof(RestoreBlockingServices)}] Failed to restore services.{Environment.NewLine}{ex}");
         }
      }


      /// <summary>
      /// Deletes every thumbs.db file under each deploy folder listed in framework.xml, searching
      /// all subfolders, and skips folders that no longer exist. There is no try block, so an IO
      /// error or a framework.xml load error reaches the caller.
      /// </summary>
      public static void RemoveThumbsDbForUpgrade(Engine engine)
      {
         foreach (var folder in GetWebAppPaths(msg => CxmiLog.Instance.Write(LogCategory.Informational, msg)))
         {
            if (Directory.Exists(folder))
            {
               var di = new DirectoryInfo(folder);
               FileInfo[] thumbsDbs = di.GetFiles("thumbs.db", SearchOption.AllDirectories);
               if (thumbsDbs.Any())
               {
                  foreach (var file in thumbsDbs)
                  {
                     File.Delete(file.FullName);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Copies Web.config from each IIS root folder found for the RfW instances into the
      /// ObrotroSFUpgradeCache folder under the machine-level TMP directory. Each copy is named SF
      /// plus a new GUID with a .config extension, and a .txt file of the same base name holds the
      /// source folder path, so the pair can be matched back to where it came from. Any exception
      /// is logged and the step ends without failing the engine.
      /// </summary>
      public static void CacheIISDefaultSite(Engine engine)
      {
         try
         {
            var lOut = "DefaultIISBackup : ";
            IEnumerable<string> wwwFolders = GetWebAppIISFolders(msg => CxmiLog.Instance.Write(LogCategory.Informational, msg));
            var distinctWwwList = new List<string>();
            // The machine TMP variable, not the process one, decides where the backup goes.
            string sTemp = Environment.GetEnvironmentVariable("TMP", EnvironmentVariableTarget.Machine);
            CxmiLog.Instance.Write(LogCategory.Debug, lOut + sTemp);

            string backupFolder = "ObrotroSFUpgradeCache";
            // create the temporary location for the backup files
            if (wwwFolders != null && wwwFolders.Any())
            {
               foreach (string www in wwwFolders)
               {
                  // distinctWwwList makes each root handled once, since several instances can
                  // resolve to the same root. A root is recorded even when it has no Web.config.
                  if (!distinctWwwList.Contains(www))
                  {
                     // Only roots with a Web.config are backed up, and the cache folder is created
                     // when the first such root is found.
                     if(File.Exists( Path.Combine(www, "Web.config") ) )
                     {
                        if (!Directory.Exists(Path.Combine(sTemp, backupFolder)))
                        {
                           Directory.CreateDirectory(Path.Combine(sTemp, backupFolder));
                           CxmiLog.Instance.Write(LogCategory.Debug, lOut + "Creating Directory : " + Path.Combine(sTemp, backupFolder));
                        }
                        // Backup the IIS default site.
                        string fileName = "SF" + Guid.NewGuid();
                        // Both files share fileName, so the .config copy and its .txt record pair
                        // up by name. The copy overwrites any existing file of that name.
                        string mdbFile = fileName + ".config";
                        string mdbMetadataFile = fileName + ".txt";
                        CxmiLog.Instance.Write(LogCategory.Debug, lOut + "Backup FileName : " + fileName + ".config");

                        File.Copy(Path.Combine(www, "Web.config"), Path.Combine(Path.Combine(sTemp, backupFolder), mdbFile), true);
                        CxmiLog.Instance.Write(LogCategory.Debug, lOut + "Backing up config to : " + fileName + ".config");

                        // Backup the Meta file
                        using (var objStreamWriter = File.CreateText(Path.Combine(Path.Combine(sTemp, backupFolder), mdbMetadataFile)))
                        {
                           // The metadata file holds only the source folder path, with no trailing
                           // newline.
                           objStreamWriter.Write(www);
                           objStreamWriter.Flush();
                           objStreamWriter.Close();
                        }

                        CxmiLog.Instance.Write(LogCategory.Debug, lOut + "Metadata file written to : " + Path.Combine(Path.Combine(sTemp, backupFolder), mdbMetadataFile));
                     }
                     distinctWwwList.Add(www);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Error, "[UpgradeTasks::{0}] Exception Occured '{1}'. {2}", nameof(CacheIISDefaultSite), ex.Message, Environment.NewLine);
         }
      }

      /// <summary>
      /// Asks DetectLockedResources for processes holding StoreFront files and stores two results.
      /// StoreFrontFilesInUsePropertyKey gets "True" or "False", and
      /// ProcessWithFilesInUsePropertyKey gets the first reported process that is neither MMC nor
      /// PowerShell, or an empty string. Any exception is logged and rethrown.
      /// </summary>
      public static void CheckStoreFrontFilesInUse(Engine engine)
      {
         try
         {
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(CheckStoreFrontFilesInUse)}] Start...");
            bool resourcesLocked = false;
            string processName = null;
            DetectLockedResources.FindProcessesUsingStoreFrontFiles(
               p =>
               {
                  // Any reported process marks the files as locked, even an MMC or PowerShell one.
                  // Those are only left out of the name, so the flag can be true with an empty
                  // name.
                  resourcesLocked = true;
                  if (processName == null && !DetectLockedResources.IsMmcProcess(p) && !DetectLockedResources.IsPowershellProcess(p))
                  {
                     processName = p.ProcessName;
                  }
               },
               msg => CxmiLog.Instance.Write(LogCategory.Informational, msg));

            engine.PropertyStore[StoreFrontFilesInUsePropertyKey] = resourcesLocked.ToString();
            engine.PropertyStore[ProcessWithFilesInUsePropertyKey] = processName ?? string.Empty;
            if (resourcesLocked)
            {
               // The user-facing message goes to the "Failure" key. The next line appends the
               // locking process name read back from the store, which is empty when only MMC or
               // PowerShell processes were reported.
               engine.PropertyStore["Failure"] = "Storefront cannot be upgrade because the following program is using some files. Close the program and try again.";
               engine.PropertyStore["Failure"] += " Locking program name: " + engine.PropertyStore[ProcessWithFilesInUsePropertyKey];
            }
            CxmiLog.Instance.Write(LogCategory.Informational, "[UpgradeTasks::{0}] Returning value: '{1}'.{2}{3}", nameof(CheckStoreFrontFilesInUse), resourcesLocked, processName == null ? string.Empty : " Locking process name: ", processName);
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Error, "[UpgradeTasks::{0}] Error: {1}", nameof(CheckStoreFrontFilesInUse), ex);
            throw;
         }
      }

      /// <summary>
      /// Stores whether DetectLockedResources reports any StoreFront folder in use. When it does,
      /// the folder names joined by CRLF go to FolderNameInUsePropertyKey and into the "Failure"
      /// message; otherwise those two keys are left untouched. Errors are logged and rethrown.
      /// </summary>
      public static void CheckStoreFrontFoldersInUse(Engine engine)
      {
         try
         {
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(CheckStoreFrontFoldersInUse)}] Start...");
            string[] foldersInUse = DetectLockedResources.FindStoreFrontFoldersInUse(msg => CxmiLog.Instance.Write(LogCategory.Informational, msg));
            var foldersLocked = foldersInUse.Any();

            engine.PropertyStore[StoreFrontFoldersInUsePropertyKey] = foldersLocked.ToString();
            if (foldersLocked)
            {
               engine.PropertyStore[FolderNameInUsePropertyKey] = string.Join("\r\n", foldersInUse);
               engine.PropertyStore["Failure"] = "Folder(s) " + engine.PropertyStore[FolderNameInUsePropertyKey] + " is in use.";
            }
            CxmiLog.Instance.Write(LogCategory.Informational, "[UpgradeTasks::{0}] Folder in use?: '{1}', in use folders: {2}", nameof(CheckStoreFrontFoldersInUse), foldersLocked, foldersInUse.ToArrayString(","));
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Error, "[UpgradeTasks::{0}] Error: {1}", nameof(CheckStoreFrontFoldersInUse), ex);
            throw;
         }
      }

      /// <summary>
      /// Stores whatever GetInstalledAuthMethods returns under AuthSDKFeatureInstalled without
      /// checking it. With no try block, an exception from the lookup reaches the caller.
      /// </summary>
      public static void CheckForAuthSDKAuthMethodsInUse(Engine engine)
      {
         var customAuthMethodName = DetectOutdatedAuthSDKMethods.GetInstalledAuthMethods(msg => CxmiLog.Instance.Write(LogCategory.Informational, msg));

         engine.PropertyStore[AuthSDKFeatureInstalled] = customAuthMethodName;
         CxmiLog.Instance.Write(LogCategory.Informational, "[UpgradeTasks::{0}] Returning value: '{1}'. {2}", nameof(CheckForAuthSDKAuthMethodsInUse), customAuthMethodName, Environment.NewLine);
      }

      /// <summary>
      /// Runs WebReceiverCustomFileReadOnlyAttributeRemover.ProcessInstance over every WebReceiver
      /// instance read by FrameworkXmlReader. If the instances cannot be read, the step logs a
      /// warning and returns, and any later error is logged as an error. Nothing is rethrown, and
      /// the finally block logs completion on every path, including the early return.
      /// </summary>
      public static void WebReceiverCustomFileReadOnlyFix(Engine engine)
      {
         CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(WebReceiverCustomFileReadOnlyFix)}] Start...");
         try
         {
            IList<WebReceiverInstance> webReceiverInstances;
            try
            {
               webReceiverInstances = new FrameworkXmlReader().GetReceiverWebInstances();
            }
            catch (Exception ex)
            {
               CxmiLog.Instance.Write(LogCategory.Warning, "[ConfigurationController::{0}] Failed to get the WebReceiver instances from the old installation. Exception: {1}", nameof(WebReceiverCustomFileReadOnlyFix), ex);
               return;
            }
            var readOnlyAttributeRemover = new WebReceiverCustomFileReadOnlyAttributeRemover();
            foreach (var webReceiverInstance in webReceiverInstances)
            {
               readOnlyAttributeRemover.ProcessInstance(webReceiverInstance);
            }
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Error, "[ConfigurationController::{0}] Exception: {1}", nameof(WebReceiverCustomFileReadOnlyFix), ex);
         }
         finally
         {
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(WebReceiverCustomFileReadOnlyFix)}] Complete");
         }
      }

      /// <summary>
      /// Reads the protocol transition service instances and hands all of them to
      /// ProtocolTransitionServiceHelper to check for and repair a broken service. No instances
      /// means nothing to do, while more than one only adds a warning and the whole list is still
      /// passed on. Errors are logged and rethrown, and completion is logged in every case.
      /// </summary>
      public static void RedeployBrokenProtocolTransitionService(Engine engine)
      {
         CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] Start...");
         try
         {
            var serviceInstances = new FrameworkXmlReader().GetProtocolTransitionServiceInstances();
            // Inside the interpolated string, {{0}} becomes {0}, which CxmiLog then fills from the
            // count argument; later messages in this file use the same pattern.
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] Found {{0}} service instances...", serviceInstances.Count);
            if (serviceInstances.Count == 0)
            {
               CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] No TransitionProtocol instances found.");
               return;
            }

            if (serviceInstances.Count > 1)
            {
               CxmiLog.Instance.Write(LogCategory.Warning, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] Unexpectedly found {{0}} service instances. This should be a single multiplicity service!?!?", serviceInstances.Count);
            }

            var brokenServiceChecker = new ProtocolTransitionServiceHelper(serviceInstances,
               s => CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] {s}"),
               s => CxmiLog.Instance.Write(LogCategory.Error, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] {s}")
            );

            brokenServiceChecker.CheckForAndRepairBrokenService();
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Error, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] Encountered Exception: {{0}}", ex);
            throw;
         }
         finally
         {
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RedeployBrokenProtocolTransitionService)}] Complete");
         }
      }

      /// <summary>
      /// Moves subscription store files over 1 GiB out of the deploy root, encrypting each into the
      /// backup root and then deleting the original. Any backup left from an earlier run is deleted
      /// first, so RestoreProblemSubDbFiles later sees only this run's files. A failure to create
      /// the backup folder, or to back up and remove a file, sets
      /// FailedToRemoveLargeSubscriptionFileFailure; any other error is logged and the upgrade
      /// continues.
      /// </summary>
      public static void BackupProblemSubDbFiles(Engine engine)
      {
         CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Start...");
         try
         {
            var backupRoot = GetSububscriptionStoreDbsBackupRoot();
            var deployRoot = GetSubscriptionStoreDbsDeployRoot();

            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Backup from '{{0}}' to '{{1}}'", deployRoot, backupRoot);
            if (!TryDeleteDirectory(backupRoot))
            {
               CxmiLog.Instance.Write(LogCategory.Warning, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Failed To delete backup folder, continue anyway");
            }

            // Only one level is scanned: each direct subfolder of the deploy root, and only the
            // files directly inside it, filtered by IsProblemFile. A missing deploy root gives an
            // empty list instead of an exception.
            var subscriptionStoreFiles = (Directory.Exists(deployRoot) ? Directory.GetDirectories(deployRoot, "*.*", SearchOption.TopDirectoryOnly).Select(d => new DirectoryInfo(d)) : Enumerable.Empty<DirectoryInfo>()).SelectMany(di => di.GetFiles("*.*", SearchOption.TopDirectoryOnly)).Where(IsProblemFile).ToArray();
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] {{0}} problem subs db files found", subscriptionStoreFiles.Length);
            if (subscriptionStoreFiles.Any())
            {
               // The result for BackupLocationRoot is ignored; only the nested backup root decides
               // whether the step can go on.
               TryEnsureDirectoryExists(ConfigurationController.BackupLocationRoot);
               if (!TryEnsureDirectoryExists(backupRoot))
               {
                  CxmiLog.Instance.Write(LogCategory.Error, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Failed to create directory for backing up large subscription db files: '{{0}}'", backupRoot);
                  engine.SetExitCode(FailedToRemoveLargeSubscriptionFileFailure, "Failed to create directory for backing up large subscription db files (see https://support.example/article/CTX219526)");
                  return;
               }

               // The subscription store service is stopped only when there is something to move,
               // and this method does not start it again.
               ServiceUtilities.StopService(SubscriptionStoreServiceName, false);
               foreach (var subscriptionFile in subscriptionStoreFiles)
               {
                  CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Backup file '{{0}}'", subscriptionFile.FullName);
                  // The parent folder name is kept so the backup mirrors the layout:
                  // deployRoot\X\file becomes backupRoot\X\file, which is the shape
                  // RestoreProblemSubDbFiles walks.
                  var guid = subscriptionFile.Directory.Name;
                  var destinationFile = new FileInfo(Path.Combine(backupRoot, Path.Combine(guid, subscriptionFile.Name)));
                  try
                  {
                     TryEnsureDirectoryExists(destinationFile.Directory.FullName);
                     // The original is deleted only after the encrypted copy is written; if
                     // encryption throws, the original stays in place.
                     DPAPIUtils.EncryptFile(subscriptionFile.FullName, destinationFile.FullName);

                     // A file that still exists after the retries in TryDeleteFile is treated as
                     // an error, so it gets the same exit code as a failed copy.
                     if (!TryDeleteFile(subscriptionFile.FullName))
                     {
                        throw new Exception($"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Failed to remove problem file: '{subscriptionFile.FullName}'");
                     }
                  }
                  catch (Exception ex)
                  {
                     CxmiLog.Instance.Write(LogCategory.Error, "[UpgradeTasks::{0}] Error backing up large subscription db file: '{1}'{2}{3}", nameof(BackupProblemSubDbFiles), subscriptionFile, Environment.NewLine, ex);
                     // The exit code is set for each failing file, and the loop moves on to the
                     // remaining files.
                     engine.SetExitCode(FailedToRemoveLargeSubscriptionFileFailure, $"Failed to remove large subscription db file (see https://support.example/article/CTX219526): '{subscriptionFile.FullName}'");
                  }
               }
            }
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Complete");
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Error, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Completed early due to error (the upgrade will continue): {{0}}", ex);
         }
      }

      /// <summary>
      /// Size test for BackupProblemSubDbFiles. 1024 cubed is 1,073,741,824 bytes and the
      /// comparison is strict, so a file of exactly that size stays in place while one byte larger
      /// is moved.
      /// </summary>
      private static bool IsProblemFile(FileInfo fi)
      {
         var isProblem = fi.Length > (int)Math.Pow(1024, 3);
         CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(BackupProblemSubDbFiles)}] Backup file '{{0}}'? {{1}}", fi.FullName, isProblem);
         return isProblem;
      }

      /// <summary>
      /// Reverses BackupProblemSubDbFiles. When the backup root exists, each file under it is
      /// decrypted back into deployRoot under its parent folder name, then the backup root is
      /// deleted; nothing happens if the backup root is missing. Errors for single files are logged
      /// and skipped, and any other error is logged without stopping the upgrade.
      /// </summary>
      public static void RestoreProblemSubDbFiles(Engine engine)
      {
         CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreProblemSubDbFiles)}] Start...");
         try
         {
            var backupRoot = GetSububscriptionStoreDbsBackupRoot();
            var deployRoot = GetSubscriptionStoreDbsDeployRoot();

            if (Directory.Exists(backupRoot))
            {
               CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreProblemSubDbFiles)}] Restore from '{{0}}' to '{{1}}'", backupRoot, deployRoot);

               // The subscription store service is stopped for the duration of the copy and
               // restored when the using block disposes the stopper, before the backup folder is
               // deleted.
               using (new ServiceUtilities.ServiceTemporaryStopper(
                  new[] { SubscriptionStoreServiceName },
                  false,
                  msg => CxmiLog.Instance.Write(LogCategory.Error, msg),
                  msg => CxmiLog.Instance.Write(LogCategory.Informational, msg)))
               {
                  var backupGuidDirs = Directory.GetDirectories(backupRoot, "*.*", SearchOption.TopDirectoryOnly);
                  foreach(var dir in backupGuidDirs)
                  {
                     // Files are listed recursively, but the destination folder comes from each
                     // file's own parent, which matches the top folder for the one-level layout
                     // that BackupProblemSubDbFiles writes.
                     var backupFiles = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories);
                     foreach (var backupFile in backupFiles.Select(f => new FileInfo(f)))
                     {
                        var guid = backupFile.Directory.Name;
                        var destinationFile = new FileInfo(Path.Combine(deployRoot, Path.Combine(guid, backupFile.Name)));
                        try
                        {
                           // Writes to deployRoot\X\name. A file that fails is only logged, so the
                           // remaining files are still restored.
                           DPAPIUtils.DecryptFile(backupFile.FullName, destinationFile.FullName);
                        }
                        catch (Exception ex)
                        {
                           CxmiLog.Instance.Write(LogCategory.Error, "[UpgradeTasks::{0}] Error restoring up file: {1}{2}{3}", nameof(RestoreProblemSubDbFiles), backupFile, Environment.NewLine, ex);
                        }
                     }
                  }
               }

               // The backup root is deleted after the loop whether or not every file was restored.
               if (!TryDeleteDirectory(backupRoot))
               {
                  CxmiLog.Instance.Write(LogCategory.Warning, $"[UpgradeTasks::{nameof(RestoreProblemSubDbFiles)}] Failed to delete backup folder, continue anyway.");
               }
            }
            CxmiLog.Instance.Write(LogCategory.Informational, $"[UpgradeTasks::{nameof(RestoreProblemSubDbFiles)}] Complete");
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Error, $"[UpgradeTasks::{nameof(RestoreProblemSubDbFiles)}] Completed early due to error (the upgrade will continue): {{0}}", ex);
         }
      }

      /// <summary>
      /// Creates the directory with TryDoThing retries, then applies
      /// VersionData.SetFolderPermissions. The returned value reflects only whether setting
      /// permissions succeeded; whether the directory was created is only written to the log.
      /// </summary>
      private static bool TryEnsureDirectoryExists(string path)
      {
         CxmiLog.Instance.Write(LogCategory.Informational, "[UpgradeTasks::{0}] Create directory {1} ...", nameof(TryEnsureDirectoryExists), path);
         var created = TryDoThing(
            () => Directory.CreateDirectory(path),
            () => Directory.Exists(path),
            (ex) => CxmiLog.Instance.Write(LogCategory.Warning, "[UpgradeTasks::{0}] Attempt to create {1} failed: {2}", "EnsureDirectoryExists", path, ex));
         CxmiLog.Instance.Write(LogCategory.Informational, "[UpgradeTasks::{0}] Create directory {1} created? {2}", nameof(TryEnsureDirectoryExists), path, created);

         try
         {
            VersionData.SetFolderPermissions(new DirectoryInfo(path));
            return true;
         }
         catch (Exception)
         {
            return false;
         }
      }

      /// <summary>
      /// Deletes the files found under path one at a time, each with retries, then deletes the
      /// folder recursively with retries. Returns true when the folder no longer exists after these
      /// attempts.
      /// </summary>
      private static bool TryDeleteDirectory(string path)
      {
         FilesystemFolder.GetAllFiles(new[]{ path }).ForEach(f => TryDeleteFile(f));
         return TryDoThing(
            () => Directory.Delete(path, recursive: true),
            () => !Directory.Exists(path),
            (exception) => CxmiLog.Instance.Write(LogCategory.Warning, "[UpgradeTasks::{0}] Attempt to delete {1} failed: {2}", nameof(TryDeleteDirectory), path, exception));
      }

      /// <summary>
      /// Returns true when the file no longer exists, including when it was never there.
      /// </summary>
      private static bool TryDeleteFile(string path)
      {
         return TryDoThing(
            () => File.Delete(path),
            () => !File.Exists(path),
            (exception) => CxmiLog.Instance.Write(LogCategory.Warning, "[UpgradeTasks::{0}] Attempt to delete {1} failed: {2}", nameof(TryDeleteFile), path, exception));
      }

      /// <summary>
      /// Runs doThing until isDone reports success, at most attempts times, sleeping delayMillis
      /// after every attempt that did not succeed. Exceptions are passed to reportError and never
      /// thrown. With the defaults, a task that never succeeds is tried 5 times with a 1000 ms
      /// pause after each, about 5 seconds, before the last isDone check gives the result.
      /// </summary>
      private static bool TryDoThing(Action doThing, Func<bool> isDone, Action<Exception> reportError, int attempts = 5, int delayMillis = 1000)
      {

         // Checking first means a task that is already done returns true without calling doThing
         // or sleeping.
         if (isDone())
         {
            return true;
         }

         for (int retryIndex = 0; retryIndex < attempts; retryIndex++)
         {
            try
            {
               doThing();
               // An exception thrown by isDone inside the loop is also caught and reported, but
               // the checks before and after the loop are outside the try.
               if (isDone())
               {
                  return true;
               }
            }
            catch (Exception ex)
            {
               reportError(ex);
            }
            // The sleep also follows the last attempt, just before the final check.
            System.Threading.Thread.Sleep(delayMillis);
         }
         // A final check lets a task that finished late, such as a file released during the last
         // sleep, still count as done.
         return isDone();
      }

      /// <summary>
      /// Builds the subscription store folder inside the NetworkService profile from %WINDIR%. With
      /// WINDIR set to C:\Windows, the result is
      /// C:\Windows\ServiceProfiles\NetworkService\AppData\Roaming\Obrotro\SubscriptionsStore.
      /// </summary>
      private static string GetSubscriptionStoreDbsDeployRoot()
      {
         var root = System.IO.Path.Combine(
            Environment.ExpandEnvironmentVariables("%WINDIR%"),
            @"ServiceProfiles\NetworkService\AppData\Roaming\Obrotro\SubscriptionsStore");
         return root;
      }

      /// <summary>
      /// The backup folder is the subfolder tempBackupProblemSubsDbFiles under
      /// ConfigurationController.BackupLocationRoot; the backup and restore steps both use this
      /// same path.
      /// </summary>
      private static string GetSububscriptionStoreDbsBackupRoot()
      {
         var backUpRoot = Path.Combine(ConfigurationController.BackupLocationRoot, "tempBackupProblemSubsDbFiles");
         return backUpRoot;
      }

      /// <summary>
      /// Reads the framework folder from the registry value DirectoryPath, loads framework.xml from
      /// it, and collects the DeployFolder value of every instance whose class matches one of the
      /// three instance GUIDs. A missing registry value or a missing file gives an empty list,
      /// while a file that fails to load throws to the caller.
      /// </summary>
      private static IEnumerable<string> GetWebAppPaths(Action<string> tracer)
      {
         var webAppPaths = new List<string>();

         tracer("[UpgradeTasks::GetWebAppPaths] Checking for installed web applications");
         string deployFolderRoot;
         RegistryHelper.GetValue(
            "HKEY_LOCAL_MACHINE\\Software\\Obrotro\\DeliveryServices\\FrameworkControllerData",
            "DirectoryPath",
            tracer,
            out deployFolderRoot);
         if (string.IsNullOrEmpty(deployFolderRoot))
         {
            tracer("[UpgradeTasks::GetWebAppPaths] No framework xml registry entry");
            return webAppPaths;
         }

         var frameworkXmlFile = Path.Combine(deployFolderRoot, "framework.xml");
         if (!File.Exists(frameworkXmlFile))
         {
            tracer(String.Format("[UpgradeTasks::GetWebAppPaths] No framework xml found at {0}", frameworkXmlFile));
            return webAppPaths;
         }

         var doc = new XmlDocument();
         // Setting XmlResolver to null stops the load from fetching external resources such as a
         // referenced DTD.
         doc.XmlResolver = null;
         doc.Load(frameworkXmlFile);
         var xmlNamespaceManager = new XmlNamespaceManager(doc.NameTable);
         // The ds prefix used in the XPath templates must be mapped to the framework namespace, or
         // none of the queries would match the namespaced elements.
         xmlNamespaceManager.AddNamespace("ds", "http://obrotro.com/delivery-services/2-0/framework/");

         var webAppDeployFolderNodes = doc.SelectNodes(string.Format(InstanceDeployFolderValueXpathFormat, WebApplicationInstanceGuid), xmlNamespaceManager);
         if (webAppDeployFolderNodes != null)
         {
            // The InnerXml of each value node is taken as the path. Classes are read in the order
            // web application, RfW, DAC, and duplicates are kept.
            webAppPaths.AddRange(
               from XmlNode node
               in webAppDeployFolderNodes
               select node.InnerXml);
         }

         webAppDeployFolderNodes = doc.SelectNodes(string.Format(InstanceDeployFolderValueXpathFormat, RfWInstanceGuid), xmlNamespaceManager);
         if (webAppDeployFolderNodes != null)
         {
            webAppPaths.AddRange(
               from XmlNode node
               in webAppDeployFolderNodes
               select node.InnerXml);
         }

         webAppDeployFolderNodes = doc.SelectNodes(string.Format(InstanceDeployFolderValueXpathFormat, DACInstanceGuid), xmlNamespaceManager);
         if (webAppDeployFolderNodes != null)
         {
            webAppPaths.AddRange(
               from XmlNode node
               in webAppDeployFolderNodes
               select node.InnerXml);
         }

         tracer(String.Format("[UpgradeTasks::GetWebAppPaths] Found {0} web applications at:\r\n\t{1}",
            webAppPaths.Count,
            String.Join("\t\r\n", webAppPaths.ToArray())));
         return webAppPaths;
      }

      /// <summary>
      /// Uses the same registry and file lookup as GetWebAppPaths, then hands the file to
      /// ExtractDataFromXmlFile, which turns each RfW instance into the IIS site root that contains
      /// it.
      /// </summary>
      private static IEnumerable<string> GetWebAppIISFolders(Action<string> tracer)
      {
         var wwwRootFolder = new List<string>();

         tracer("[UpgradeTasks::GetWebAppIISFolders] Checking for installed web applications");
         string deployFolderRoot;
         RegistryHelper.GetValue(
            "HKEY_LOCAL_MACHINE\\Software\\Obrotro\\DeliveryServices\\FrameworkControllerData",
            "DirectoryPath",
            tracer,
            out deployFolderRoot);
         if (string.IsNullOrEmpty(deployFolderRoot))
         {
            tracer("[UpgradeTasks::GetWebAppIISFolders] No framework xml registry entry");
            return wwwRootFolder;
         }

         var frameworkXmlFile = Path.Combine(deployFolderRoot, "framework.xml");
         if (!File.Exists(frameworkXmlFile))
         {
            tracer(String.Format("[UpgradeTasks::GetWebAppIISFolders] No framework xml found at {0}", frameworkXmlFile));
            return wwwRootFolder;
         }

         wwwRootFolder = ExtractDataFromXmlFile(frameworkXmlFile);


         tracer(String.Format("[UpgradeTasks::GetWebAppIISFolders] Found {0} web applications at:\r\n\t{1}",
            wwwRootFolder.Count,
            String.Join("\t\r\n", wwwRootFolder.ToArray())));
         return wwwRootFolder;
      }

      /// <summary>
      /// Loads the file and, for every RfW instance data element that has both a VirtualPath and a
      /// DeployFolder item, adds the site root from GetIiSiteRootFolder. Instances whose deploy
      /// folder does not end with the virtual path are skipped. A load failure is thrown to the
      /// caller, while an error during the queries is logged and whatever was collected so far is
      /// returned.
      /// </summary>
      public static List<string> ExtractDataFromXmlFile(string xmlFileName)
      {
         var webAppIisFolders = new List<string>();

         var doc = new XmlDocument();
         doc.XmlResolver = null;
         doc.Load(xmlFileName);
         var xmlNamespaceManager = new XmlNamespaceManager(doc.NameTable);
         xmlNamespaceManager.AddNamespace("ds", "http://obrotro.com/delivery-services/2-0/framework/");

         try
         {
            var webAppDeployFolderNodes = doc.SelectNodes(string.Format(InstanceDataXpathFormat, RfWInstanceGuid), xmlNamespaceManager);
            if (webAppDeployFolderNodes != null)
            {
               foreach (XmlNode node in webAppDeployFolderNodes)
               {
                  var vpNode = node.SelectSingleNode("ds:item[./ds:name='VirtualPath']/ds:value", xmlNamespaceManager);
                  var dpNode = node.SelectSingleNode("ds:item[./ds:name='DeployFolder']/ds:value", xmlNamespaceManager);
                  if (vpNode != null && dpNode != null)
                  {
                     var wwwtRoot = GetIiSiteRootFolder(dpNode.InnerText, vpNode.InnerText);
                     if (wwwtRoot != null)
                        webAppIisFolders.Add(wwwtRoot);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Informational, "[UpgradeTasks::{0}] Exception occured {1} {2}", "ExtractDataFromFrameworkXml", ex.Message, Environment.NewLine);
         }
         return webAppIisFolders;
      }

      /// <summary>
      /// Strips the virtual path, with slashes turned into backslashes, from the end of the deploy
      /// folder. For example, "C:\inetpub\wwwroot\Obrotro\Store" with "/Obrotro/Store" gives
      /// "C:\inetpub\wwwroot". The result is null when the folder does not end with that path.
      /// Replace removes every occurrence of the path, not only the one at the end, and the match
      /// is case-sensitive.
      /// </summary>
      public static string GetIiSiteRootFolder(string deployFolder, string virtualPath)
      {
         string wwwRootFolder = null;
         string tempVp = virtualPath.Replace("/", "\\");
         if(deployFolder.EndsWith(tempVp))
            wwwRootFolder = deployFolder.Replace(tempVp, "");

         return wwwRootFolder;
      }

      public static void SnapShotExistingConfiguration(Engine engine)
      {
      }

      public static void RemoveConfiguredInstances(Engine engine)
      {
      }

      public static void RemoveConfiguredClasses(Engine engine)
      {
      }

      /// <summary>
      /// The start telemetry service upgrade function will attempt
      /// to start the telemetry service cos it may not be running.
      /// </summary>
      public static void StartTelemetryService(Engine engine)
      {
         const string ServiceName = "ObrotroTelemetryService";

         // Any exception from the start attempt is logged at Informational level and swallowed, so
         // a service that cannot start does not stop the upgrade.
         try
         {
            ServiceUtilities.StartService(ServiceName, false);
         }
         catch (Exception ex)
         {
            CxmiLog.Instance.Write(LogCategory.Informational, "[UpgradeTasks::{0}] Exception occured {1} {2}", "Telemetry service start", ex.Message, Environment.NewLine);
         }
      }
   }
}
