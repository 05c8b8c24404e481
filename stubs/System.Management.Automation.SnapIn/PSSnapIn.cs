// Stand-in for Windows PowerShell 5.1's PSSnapIn (System.Management.Automation), which no served
// package carries and pwsh 7 no longer has: only the members the parts' snap-ins override. pwsh
// loads the parts as modules; AddFeatureBase finds a part's snap-in by this type's full name.
namespace System.Management.Automation
{
    /// <summary>
    /// Describes a PowerShell snap-in: the name users pass to Add-PSSnapin, its vendor and
    /// description, and the "base name,resource id" strings that localise the last two.
    /// </summary>
    public abstract class PSSnapIn
    {
        public abstract string Name { get; }

        public abstract string Vendor { get; }

        public virtual string VendorResource
        {
            get { return null; }
        }

        public abstract string Description { get; }

        public virtual string DescriptionResource
        {
            get { return null; }
        }

        /// <summary>
        /// Format files (*.format.ps1xml, beside the snap-in's assembly) loaded with the snap-in.
        /// </summary>
        public virtual string[] Formats
        {
            get { return null; }
        }

        /// <summary>
        /// The real snap-in is a component; a snap-in releases what it holds by overriding this.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
