/*
 * When the creating step is shown, runs a new deployment on its own thread, using the server
 * address and IIS site id from the wizard's page view model, then installs the roaming and
 * AGDiscover features through IRoamingBL. The outcome is reported through RaiseCompleted or, on
 * any exception, by filling the wizard's Error view model and raising an error.
 */
using System;
using System.Threading;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;


namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models
{
    public class FTUWizardCreatingViewModel : CreatingViewModel
    {
        public FTUWizardCreatingViewModel(FTUWizardViewModel model)
        {
            this.FTUViewModel = model;
            this.ProgressText = Resources.CreatingDeploymentPleaseWait_Text;
        }

        private FTUWizardViewModel FTUViewModel { get; set; }

        public override void OnShow()
        {
            // Each OnShow call starts its own thread. Its IsBackground setting is left at the
            // default of false, so the process stays alive until the deployment finishes.
            ThreadStart handler = CreateDeployment;
            var background = new Thread(handler)
                                 {
                                     Name = "Create new deployment"
                                 };
            background.Start();
        }

        private void CreateDeployment()
        {
            try
            {
                var runner = new NewClusterDeployment(this.FTUViewModel.PageViewModel.ServerAddress, this.FTUViewModel.PageViewModel.SelectedIISSite.Id);
                runner.Deploy();

                Logger.TraceInfo("FTUWizardCreatingViewModel: Deployment Completed");

                // create the roaming feature
                var roamingBL = IoC.Resolve<IRoamingBL>();
                // The results of both installs only affect logging; a false return does not
                // prevent RaiseCompleted.
                if (roamingBL.InstallRoamingFeature())
                {
                    Logger.TraceInfo("Roaming Feature Created.");
                }

                if (roamingBL.InstallAGDiscoverFeature())
                {
                    Logger.TraceInfo("AGDiscover Feature Created");
                }

                this.RaiseCompleted();
            }
            catch (Exception e)
            {
                // Catches exceptions from the deployment, the IoC resolve and both installs. The
                // error text is filled in before RaiseError so handlers can read it. This runs on
                // the background thread.
                Logger.LogException(e, Resources.Deployment_Error_LogText);
                this.FTUViewModel.Error.ErrorTitle = Resources.Deployment_Error_Title;
                this.FTUViewModel.Error.ErrorDescription = e.Message;
                this.RaiseError(new WizardErrorEventArgs(e.Message));
            }
        }
    }
}
