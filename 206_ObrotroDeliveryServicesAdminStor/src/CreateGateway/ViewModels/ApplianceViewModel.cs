/*
 * Edits the gateway's cluster nodes as a bindable list of appliance strings. The constructor
 * copies DTO.ClusterNodes into the observable Appliances collection, creating an empty DTO list
 * first if there is none. It then subscribes to the collection, so every add, edit or removal
 * recomputes HasAllData and raises DataModified. The add, edit and remove commands are created on
 * first use and bound to this view model. SaveChanges copies the list back into the DTO and
 * persists the whole gateway through IRoamingBL.UpdateGateway.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
    using Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using System.Collections.ObjectModel;
    using System.Windows.Input;    

    
    public class ApplianceViewModel : WizardPageViewModelBase
    {
        private readonly ExtendedGatewayDTO gatewayDTO;
        private string selectedAppliance;
        private ICommand addApplianceCommand;
        private ICommand editApplianceCommand;
        private ICommand removeApplianceCommand;

        public ApplianceViewModel(ExtendedGatewayDTO gateway)
        {
            gatewayDTO = gateway;
            Appliances = new ObservableCollection<string>();
            // ClusterNodes is made non-null here, which lets SaveChanges call Clear and AddRange
            // without a null check.
            if (gatewayDTO.ClusterNodes == null)
            {
                gatewayDTO.ClusterNodes = new List<string>();
            }

            gatewayDTO.ClusterNodes.ForEach(elem => Appliances.Add(elem));

            // The handler is attached only after the initial copy, so seeding the list raises no
            // DataModified. The flag is computed by the explicit call that follows instead.
            Appliances.CollectionChanged += OnClusterNodesCollectionChanged;

            UpdateHasDataFlag();
        }

        private void OnClusterNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateHasDataFlag();
            OnPropertyChanged("DataModified");
        }

        public ObservableCollection<string> Appliances
        {
            get;
            private set;
        }

        public string SelectedAppliance
        {
            get
            {                
                return selectedAppliance;
            }
            set
            {
                // Only a real change raises the notification, so assigning the same string again
                // is silent.
                if (value != selectedAppliance)
                {
                    selectedAppliance = value;
                    OnPropertyChanged("SelectedAppliance");
                }
            }
        }

        public ExtendedGatewayDTO GatewayDTO
        {
            get { return gatewayDTO; }
        }

        public ICommand AddApplianceCommand
        {
            // Each command is built once, on first access, and then cached. It receives this view
            // model as its target.
            get { return addApplianceCommand ?? (addApplianceCommand = new AddApplianceCommand(this)); }
        }

        public ICommand EditApplianceCommand
        {
            get { return editApplianceCommand ?? (editApplianceCommand = new EditApplianceCommand(this)); }
        }

        public ICommand RemoveApplianceCommand
        {
            get { return removeApplianceCommand ?? (removeApplianceCommand = new RemoveApplianceCommand(this)); }
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageAppliances_DisplayName; }
        }

        public override string DescriptionText
        {
            get { return Resources.WizardPageAppliances_DescriptionText; }
        }

        public override string TitleText
        {
            get { return Resources.WizardPageAppliances_TitleText; }
        }

        public override void UpdateIsValidFlags()
        {
            // Validity requires at least one appliance whatever the deployment type.
            // UpdateHasDataFlag, by contrast, demands one only for AccessController.
            IsValid = (Appliances.Count > 0);
            InvalidReason = IsValid ? null : Resources.ApplianceViewModel_ApplianceRequired_Error;
        }

        public override void OnShow()
        {
        }

        public override void SaveChanges()
        {
            // Clear followed by AddRange replaces the contents of the DTO's existing list in
            // place. For example, a DTO holding [a, b] and a view holding [b, c] ends up with [b,
            // c].
            GatewayDTO.ClusterNodes.Clear();
            GatewayDTO.ClusterNodes.AddRange(Appliances);

            // The roaming repository is resolved from the IoC container at save time.
            var roamingBL = IoC.Resolve<IRoamingBL>();
            roamingBL.UpdateGateway(GatewayDTO);
        }

        private void UpdateHasDataFlag()
        {
            // HasAllData is true for any deployment except AccessController, which needs at least
            // one appliance. IsValid is also forced back to true on every collection change, until
            // UpdateIsValidFlags runs again.
            HasAllData = (GatewayDTO.DeploymentType != DeploymentMode.AccessController) || (Appliances.Count > 0);            
            IsValid = true;            
        }
    }
}
