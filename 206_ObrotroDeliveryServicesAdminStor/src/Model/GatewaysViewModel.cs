using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// The gateways list shared by the manage-gateways dialog, remote access and optimal HDX pages:
    /// the gateways, the selected one, the one the add wizard created last, and their commands.
    /// </summary>
    public class GatewaysViewModel : ControlViewModelBase
    {
        private ExtendedGatewayDTO selectedGateway;

        public GatewaysViewModel()
        {
            Gateways = new ObservableCollection<ExtendedGatewayDTO>();
            AddGatewayCommand = new AddGatewayCommand(this);
            EditGatewayCommand = new EditGatewayCommand(this);
            RemoveGatewayCommand = new RemoveGatewayCommand(this);
        }

        internal System.Windows.Threading.Dispatcher Dispatcher { get; set; }

        public ObservableCollection<ExtendedGatewayDTO> Gateways { get; private set; }

        public ExtendedGatewayDTO SelectedGateway
        {
            get { return selectedGateway; }
            set
            {
                selectedGateway = value;
                OnPropertyChanged("SelectedGateway");
            }
        }

        public string NewlyCreatedGatewayName { get; set; }

        public ICommand AddGatewayCommand { get; private set; }

        public ICommand EditGatewayCommand { get; private set; }

        public ICommand RemoveGatewayCommand { get; private set; }

        /// <summary>
        /// Replaces the gateways (the list may be Gateways itself); raises a "Gateways" change when
        /// told to refresh.
        /// </summary>
        public void SetGateways(IEnumerable<ExtendedGatewayDTO> gateways, bool refresh)
        {
            Action set = () =>
            {
                var newGateways = gateways == null ? new List<ExtendedGatewayDTO>() : gateways.ToList();
                Gateways.Clear();
                foreach (var gateway in newGateways)
                {
                    Gateways.Add(gateway);
                }
                if (refresh)
                {
                    OnPropertyChanged("Gateways");
                }
            };
            if (Dispatcher != null)
            {
                Dispatcher.Invoke(set);
            }
            else
            {
                set();
            }
        }
    }
}
