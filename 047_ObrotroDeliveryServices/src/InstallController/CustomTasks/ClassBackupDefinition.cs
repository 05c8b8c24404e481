namespace Obrotro.DeliveryServices.InstallController.CustomTasks
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a backup definition for a given feature class, this defines all files and directories that need to be backed up.
    /// </summary>
    public class ClassBackupDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClassBackupDefinition"/> class.
        /// </summary>
        /// <param name="classId">Feature classs Guid</param>
        public ClassBackupDefinition(Guid classId)
        {
            this.Directories = new List<string>();
            this.Files = new List<string>();
            this.ClassId = classId;
        }

        /// <summary>
        /// Gets the feature class Guid
        /// </summary>
        public Guid ClassId { get; private set; }

        /// <summary>
        /// Gets or sets the directories to backup.
        /// <para>This is relative to the classes data folder e.g. Program Data\Obrotro\Receiver StoreFront\Services\</para>
        /// </summary>
        public List<string> Directories { get; set; }

        /// <summary>
        /// Gets or sets the files to backup.
        /// <para>This is relative to the classes data folder e.g. Program Data\Obrotro\Receiver StoreFront\Services\</para>
        /// </summary>
        public List<string> Files { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to throw exceptions when a file or directory is missing.
        /// </summary>
        public bool IgnoreMissingFiles { get; set; }
    }
}
