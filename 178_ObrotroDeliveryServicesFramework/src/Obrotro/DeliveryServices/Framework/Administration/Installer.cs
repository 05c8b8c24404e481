using System.ComponentModel;
using System.Configuration.Install;
using System.Management.Automation;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Administration.Properties;

namespace Obrotro.DeliveryServices.Framework.Administration
{
    /// <summary>
    /// This class is used as an installer
    /// </summary>
    [RunInstaller(true)]
    public class Installer : PSSnapIn
    {
        /// <summary>
        /// Disposed only when Dispose runs with disposing true, and only if it was ever created.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Gets the name of the Snap-In.
        /// </summary>
        public override string Name
        {
            // PowerShell registers the snap-in under this name, so changing it changes what users
            // pass to Add-PSSnapin.
            get { return "Obrotro.DeliveryServices.Framework.Commands"; }
        }

        /// <summary>
        /// Gets the vendor.
        /// </summary>
        public override string Vendor
        {
            // Read from the resource assembly at call time, so its text follows the current UI
            // culture.
            get { return Resources.VendorResource; }
        }

        /// <summary>
        /// Gets the vendor resource.
        /// </summary>
        public override string VendorResource
        {
            // PowerShell resolves this "BaseName,ResourceId" pair itself to localize the vendor
            // text, so both halves must match a real resource name and key.
            get
            {
                // When the card framework loads the assembly in order to retrieve the set of CmdLets etc. we are expected to return the identity (whether through an in-code resource name or a lookup through the LocalizedData mechanism).
                return "Obrotro.DeliveryServices.Framework.Administration.Properties.Resources,VendorResource";
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        /// <summary>
        /// Gets the resource that describes the specified Snap-In.
        /// </summary>
        public override string DescriptionResource
        {
            // Same "BaseName,ResourceId" format as VendorResource; it must name the
            // DescriptionResource key.
            get
            {
                // When the card framework loads the assembly in order to retrieve the set of CmdLets etc. we are expected to return the identity (whether through an in-code resource name or a lookup through the LocalizedData mechanism).
                return "Obrotro.DeliveryServices.Framework.Administration.Properties.Resources,DescriptionResource";
            }
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
