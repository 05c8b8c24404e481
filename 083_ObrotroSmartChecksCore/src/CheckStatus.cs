/*
 * Holds the outcome of one check run: name, id and version are fixed when it is built, while
 * result, errors and data are filled in afterwards.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.SmartChecks.Core
{
    public sealed class CheckStatus
    {
        public CheckStatus(string name, Guid formatId, Version formatVersion)
        {
            this.Name = name;
            this.FormatId = formatId;
            this.FormatVersion = formatVersion;
        }

        public string Name { get; }

        public Guid FormatId { get; }

        public Version FormatVersion { get; }

        /// <summary>
        /// Stays null when the check was not run or when DoWork threw.
        /// </summary>
        public bool? Result { get; set; }
        
        public IEnumerable<string> Errors { get; set; }

        public Object Data { get; set; }
    }
}
