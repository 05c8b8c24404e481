/*
 * Class-level attribute carrying a cmdlet's synopsis, detailed description and notes as settable
 * strings, at most one per class; each constructor fills a different subset of them.
 */
using System;

namespace Obrotro.StoreFront.PowerShellHelp.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CmdletDescriptionAttribute : Attribute
    {
        public string DetailedDescription { get; set; }
        public string Synopsis { get; set; }
        public string Notes { get; set; }

        public CmdletDescriptionAttribute()
        {
        }

        /// <summary>
        /// With one argument, the synopsis also serves as the detailed description, and Notes stays
        /// null.
        /// </summary>
        public CmdletDescriptionAttribute(string synopsis)
        {
            DetailedDescription = synopsis;
            Synopsis = synopsis;
        }

        public CmdletDescriptionAttribute(string synopsis, string detailedDescription)
        {
            DetailedDescription = detailedDescription;
            Synopsis = synopsis;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then also sets Notes.
        /// </summary>
        public CmdletDescriptionAttribute(string synopsis, string detailedDescription, string notes) : this(synopsis, detailedDescription)
        {
            DetailedDescription = detailedDescription;
            Synopsis = synopsis;
            Notes = notes;
        }
    }
}
