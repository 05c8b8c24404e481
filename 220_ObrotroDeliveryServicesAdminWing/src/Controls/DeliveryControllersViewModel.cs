/*
 * Holds the list of delivery controllers for a control, the selected controller, and add, edit and
 * remove commands that each receive this view model. Any change to the collection raises a
 * DeliveryControllers property-change notification, so bindings to the property refresh as well as
 * those to the collection. SuggestDeliveryControllerName proposes a default name that no listed
 * controller uses yet.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Wing.Common.Commands;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{
    public class DeliveryControllersViewModel : ControlViewModelBase
    {
        public DeliveryControllersViewModel()
        {
            deliveryControllers = new ObservableCollection<FarmViewModel>();
            // Subscribing here covers every change for the lifetime of the instance, because the
            // collection is readonly and never replaced.
            deliveryControllers.CollectionChanged += OnDeliveryControllersCollectionChanged;
        }

        private void OnDeliveryControllersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Raising a change for the whole property also updates bindings that only watch the
            // property, not the collection's own events.
            OnPropertyChanged("DeliveryControllers");
        }

        private readonly ObservableCollection<FarmViewModel> deliveryControllers;
        public ObservableCollection<FarmViewModel> DeliveryControllers
        {
            get { return deliveryControllers; }
        }

        private FarmViewModel selectedDeliveryController;
        public FarmViewModel SelectedDeliveryController
        {
            get { return selectedDeliveryController; }
            set
            {
                // Compared by reference, so selecting the same FarmViewModel again raises no
                // notification.
                if (selectedDeliveryController != value)
                {
                    selectedDeliveryController = value;
                    OnPropertyChanged("SelectedDeliveryController");
                }
            }
        }

        public bool IsMultiSiteConfigured { get; set; }

        public bool IsForAuthService { get; set; }

        public ISimpleMessageBoxProvider MessageBoxProvider { get; set; }

        private AddDeliveryControllerCommand addDeliveryControllerCommand;
        public AddDeliveryControllerCommand AddDeliveryControllerCommand
        {
            // Created on first access and then reused; the command receives this view model to act
            // on its list and selection.
            get { return addDeliveryControllerCommand ?? (addDeliveryControllerCommand = new AddDeliveryControllerCommand(this)); }
        }

        private EditDeliveryControllerCommand editDeliveryControllerCommand;
        public EditDeliveryControllerCommand EditDeliveryControllerCommand
        {
            get { return editDeliveryControllerCommand ?? (editDeliveryControllerCommand = new EditDeliveryControllerCommand(this)); }
        }

        private RemoveDeliveryControllerCommand removeDeliveryControllerCommand;
        public RemoveDeliveryControllerCommand RemoveDeliveryControllerCommand
        {
            get { return removeDeliveryControllerCommand ?? (removeDeliveryControllerCommand = new RemoveDeliveryControllerCommand(this)); }
        }

        /// <summary>
        /// Starts at the controller count plus one and counts upward until the formatted name is
        /// unused. Number 1 is formatted with an empty argument and trimmed. Example: with two
        /// controllers the first try uses 3; if a controller already has that name, 4 is tried
        /// next.
        /// </summary>
        internal string SuggestDeliveryControllerName()
        {
            int enID = DeliveryControllers.Count + 1;
            string suggestedName = string.Empty;
            while (string.IsNullOrEmpty(suggestedName))
            {
                string nextName = enID == 1 ? 
                    string.Format(Resources.DeliveryController_DefaultName, string.Empty).Trim() : 
                    string.Format(Resources.DeliveryController_DefaultName, enID).Trim();
                // Names are compared with ==, which is case-sensitive, so a name differing only in
                // case does not block a suggestion.
                if (DeliveryControllers.Any(dc => dc.Name == nextName))
                {
                    enID++;
                }
                else
                {
                    suggestedName = nextName;    
                }
            }
            return suggestedName;
        }
    }
}
