using System.ServiceProcess;

namespace TelemetryService
{
    public partial class ProjectInstaller
    {
        /// <summary>
        /// Designer supported code, don't change it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();

            //For more info: http://support.microsoft.com/kb/816169/
            //ServiceAccount.LocalService: ACLs to write to registry cannot be setup user 
            //ServiceAccount.LocalSystem: service cannot write to local drive or read from user's tempporary ASP.NET files.
            // NetworkService? -- NO - Can't write to Registry

            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            // You may set: Description, DisplayName
            this.serviceInstaller1.Description = "Automated logging collector";
            this.serviceInstaller1.DisplayName = "Obrotro Telemetry Service";
            this.serviceInstaller1.ServiceName = "Telemetry Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.serviceInstaller1.BeforeInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_BeforeInstall);
            this.serviceInstaller1.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_BeforeUninstall);

            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }
    }
}
