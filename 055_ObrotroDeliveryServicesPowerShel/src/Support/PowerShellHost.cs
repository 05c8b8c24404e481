using System;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using System.Management.Automation.Host;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Support
{
    /// <summary>
    /// This is a simple implementation of PSHost using the
    /// PowerShellHostUI implementation of the user interface. 
    /// </summary> 
    internal class PowerShellHost : PSHost
    {
        /// <summary>
        /// Both cultures are captured from the constructing thread at creation. They are returned
        /// unchanged whichever thread later runs a pipeline.
        /// </summary>
        private readonly CultureInfo originalCultureInfo =
            System.Threading.Thread.CurrentThread.CurrentCulture;

        private readonly CultureInfo originalUICultureInfo =
            System.Threading.Thread.CurrentThread.CurrentUICulture;

        /// <summary> 
        /// A reference to the PSHostUserInterface implementation 
        /// </summary> 
        private readonly PowerShellHostUI hostUserInterface = new PowerShellHostUI();

        /// <summary> 
        /// Instance identifier. 
        /// </summary> 
        private static readonly Guid Instanceid = Guid.NewGuid();
        
        /// <summary>
        /// Exit requests from scripts are ignored, because this host has no process of its own to
        /// end.
        /// </summary>
        public override void SetShouldExit(int exitCode) { }

        /// <summary> 
        /// The default constructor for PowerShellHost. 
        /// </summary> 
        public PowerShellHost() { }

        /// <summary> 
        /// Not supported by this host.  The call fails with 
        /// a NotSupportedException exception. 
        /// </summary> 
        public override void EnterNestedPrompt()
        {
            // Nested prompts need an interactive console, so a script that requests one fails
            // here.
            throw new NotSupportedException();
        }


        /// <summary> 
        /// Not supported by this host.  The call fails with 
        /// a NotSupportedException exception. 
        /// </summary> 
        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException();
        }

        /// <summary> 
        /// Expected by PowerShell. 
        /// This method does not have to do anything. 
        /// </summary> 
        public override void NotifyBeginApplication()
        {
            return;
        }


        /// <summary> 
        /// Expected by PowerShell. 
        /// This method does not have to do anything. 
        /// </summary> 
        public override void NotifyEndApplication()
        {
            return;
        }



        /// <summary> 
        /// Gets the name of the host. This name may be used by 
        /// scripts and cmdlets to identify the host program. 
        /// </summary> 
        [Localizable(false)]
        public override string Name
        {
            // This string is kept unlocalized because scripts may compare it to identify the host.
            get { return "Delivery Services PowerShell Host"; }
        }

        /// <summary> 
        /// Gets the version object for this host. 
        /// </summary> 
        public override Version Version
        {
            // This fixed value is reported as the host version. It does not follow the installed
            // PowerShell engine version.
            get { return new Version(2, 0, 0, 0); }
        }

        /// <summary> 
        /// Gets the instance ID of this host implementation.  
        /// </summary> 
        public override Guid InstanceId
        {
            // The identifier is static, so every host instance in the process reports the same
            // value.
            get { return Instanceid; }
        }

        ///<summary> 
        ///Gets the implementation of the PSHostUserInterface 
        ///for this host. 
        ///</summary> 
        public override PSHostUserInterface UI
        {
            get { return this.hostUserInterface; }
        }

        /// <summary> 
        /// Returns the original culture. 
        /// </summary> 
        public override CultureInfo CurrentCulture
        {
            get { return this.originalCultureInfo; }
        }


        ///<summary> 
        ///Returns the original UI culture. 
        ///</summary> 
        public override CultureInfo CurrentUICulture
        {
            get { return this.originalUICultureInfo; }
        }
    }
}
