/*
 * Copies a directory tree into a target directory and creates the target if it is missing.
 * CheckPrerequisites, unless turned off, requires the source to exist and rejects an existing
 * target when overwriting is off. Execute creates the target when needed. It then copies each
 * folder's subfolders before its files. RollBack does nothing, so copied files stay in place after
 * a later failure.
 */
namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using Obrotro.DeliveryServices.Framework.Install.Exceptions;

    public class CopyDirectoryStep : DeploymentStep
    {
        private readonly DirectoryInfo dirSource;
        private readonly DirectoryInfo dirTarget;
        private readonly bool overwriteDestination;
        /// <summary>
        /// When true, CheckPrerequisites skips both of its checks; only the four-argument
        /// constructor can set it, so the three-argument one leaves it false.
        /// </summary>
        private readonly bool ignorePreReqCheck;

        public CopyDirectoryStep(DirectoryInfo source, DirectoryInfo target, bool overwrite)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.dirSource = source;
            this.dirTarget = target;
            // This constructor leaves ignorePreReqCheck false, so both prerequisite checks always
            // run.
            this.overwriteDestination = overwrite;
        }

        public CopyDirectoryStep(DirectoryInfo source, DirectoryInfo target, bool overwrite, bool ignoreFoldersNotExist)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.dirSource = source;
            this.dirTarget = target;
            this.overwriteDestination = overwrite;
            // With ignoreFoldersNotExist true, a missing source is only noticed when Execute
            // enumerates it.
            this.ignorePreReqCheck = ignoreFoldersNotExist;
        }

        public override void CheckPrerequisites()
        {
            if (!ignorePreReqCheck)
            { 
                if (!this.dirSource.Exists)
                {
                    throw new DirectoryNotFoundException(this.dirSource.FullName);
                }

                // With overwrite true an existing target is accepted and copied into, and any
                // files it holds that are absent from the source are kept.
                if (this.dirTarget.Exists && !this.overwriteDestination)
                {
                    throw new DirectoryAlreadyExistsException(this.dirTarget.FullName);
                }
            }
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("CopyDirectoryStep:Install starts");
            try
            {
                if (!this.dirTarget.Exists)
                {
                    // The target is only created when it is missing; otherwise the copy merges
                    // into what is already there.
                    this.dirTarget.Create();
                }

                // Copy the files from the source to the target directory and all of its subdirectories.
                CopyDirectoryRecursively(this.dirSource, this.dirTarget);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("An exception occurred while recursively copying a directory: " + ex.ToString());
                throw;
            }

            Trace.WriteLine("CopyDirectoryStep:Install ends");
        }

        public override void RollBack()
        {
            /* We cannot rollback something we did not create */
        }

        /// <summary>
        /// Recursively copy the files from the source to the target directory.
        /// </summary>
        /// <param name="source">Source folder.</param>
        /// <param name="target">Destination folder.</param>
        private void CopyDirectoryRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            foreach (var dir in source.GetDirectories())
            {
                // Recursion mirrors each source subfolder by name under the target before
                // descending into it.
                this.CopyDirectoryRecursively(dir, target.CreateSubdirectory(dir.Name));
            }

            foreach (var file in source.GetFiles())
            {
                // With overwriteDestination false, CopyTo throws an IOException for an existing
                // file; Execute logs and rethrows it, and files copied before that point remain.
                file.CopyTo(Path.Combine(target.FullName, file.Name), this.overwriteDestination);
            }
        }
    }
}
