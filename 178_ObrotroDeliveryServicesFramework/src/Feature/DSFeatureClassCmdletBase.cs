/*
 * Shared base for the feature class cmdlets that turns a caught exception into a readable warning.
 * Subclasses catch failures in ProcessRecord, call GiveExtraErrorMessageDetails, and then write
 * the error record themselves. The method only traces and warns; it does not rethrow or stop the
 * pipeline.
 */
using System;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    public abstract class DSFeatureClassCmdletBase : DSCmdletBase
    {
        /// <summary>
        /// Noun used in the Cmdlet attributes of derived classes, which gives names such as
        /// Get-DSFeatureClass and Install-DSFeatureClass.
        /// </summary>
        internal const string FEATURE_NOUN = "DSFeatureClass";

        /// <summary>
        /// Checks the exception against known types in the order written, and the first match wins.
        /// An exception type derived from an earlier listed type therefore gets that earlier
        /// message.
        /// </summary>
        protected void GiveExtraErrorMessageDetails(Exception ex)
        {
            string returnMessage = null;

            if (ex is System.IO.FileNotFoundException)
            {
                var exception = ex as System.IO.FileNotFoundException;
                returnMessage = string.Format(Properties.Resources.FileNotFoundError, exception.FileName);
            }
            else if (ex is ClassDependencyNotFoundException)
            {
                returnMessage = Properties.Resources.PreRequisiteFeaturesMissing;
            }

            else if (ex is FeatureAlreadyInstalledException)
            {
                returnMessage = Properties.Resources.FeatureAlreadyInstalled;
            }

            else if (ex is FeatureClassNotFoundException)
            {
                returnMessage = Properties.Resources.FeatureNotInstalled;
            }
            else if (ex is FeatureInstanceDependenciesExistException)
            {
                returnMessage = Properties.Resources.FeatureInstancesExistOnUninstall;
            }
            else if (ex is FeatureDependenciesExistException)
            {
                returnMessage = Properties.Resources.FeatureDependenciesExistOnUninstall;
            }
            else if (ex is CannotDeleteLoadedAssemblyException)
            {
                var exception = ex as CannotDeleteLoadedAssemblyException;
                // Only the first locked file is named in the message, even when the exception
                // lists several.
                returnMessage = string.Format(Properties.Resources.CannotDeleteLockedAssembly, exception.Files[0]);
            }

            // An unlisted exception type, or a resource that resolves to empty, falls back to the
            // exception's own Message.
            returnMessage = string.IsNullOrEmpty(returnMessage) ? ex.Message : returnMessage;
            
            TraceLine("DSFeatureClass: Error {0}", returnMessage);
            WriteWarning("{0}", returnMessage);
        }
    }
}
