using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Resources = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.StoreFront.Model.Store;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    /// <summary>
    /// View model for assigning controllers for a IUserFarmMapping
    /// </summary>
    public class AssignControllersControlViewModel : ControlViewModelBase, IAddEditRemoveListViewModel<AssignedControllerViewModel>
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mapping">The mapping being modified</param>
        /// <param name="allControllers">Controllers which are available for selection</param>
        /// <param name="aggregatedControllers">Controllers which are aggregated</param>
        /// <param name="aggregationGroupName">The name of the aggregation group.</param>
        /// <param name="loadBalanceAggregatedControllers">Whether aggregated controllers should be load balanced.</param>
        /// <param name="aggregatedControllersAreIdentical">Whether the aggregated controllers have identical resources.</param>
        public AssignControllersControlViewModel(UserFarmMappingViewModel mapping, IList<FarmViewModel> allControllers, IEnumerable<string> aggregatedControllers, string aggregationGroupName, bool loadBalanceAggregatedControllers, bool aggregatedControllersAreIdentical)
        {
            if (mapping == null)
                throw new ArgumentNullException("mapping");
            // A null list is rejected as out of range, not as null, the same as a list with zero
            // or one controller, so at least two controllers must be offered.
            if (allControllers == null || allControllers.Count <= 1)
                throw new ArgumentOutOfRangeException("allControllers");
            if (aggregatedControllers == null)
                throw new ArgumentNullException("aggregatedControllers");
            // A null or empty group name is rejected.
            if (string.IsNullOrEmpty(aggregationGroupName))
                throw new ArgumentOutOfRangeException("aggregationGroupName");

            AllControllers = allControllers;

            // A list is taken here because Contains runs against it for every assigned controller.
            AggregatedControllers = aggregatedControllers.ToList();
            AggregationGroupName = aggregationGroupName;

            LoadBalanceAggregatedControllers = loadBalanceAggregatedControllers;
            AggregatedControllersAreIdentical = aggregatedControllersAreIdentical;

            UserFarmMappingViewModel = mapping;

            // Every name in the mapping must match an entry in AllControllers, ignoring case.
            // Otherwise First throws and the view model is never built.
            IList<AssignedControllerViewModel> assignedControllerViewModels = GetAssignedControllerViewModels(UserFarmMappingViewModel.AssignedControllers);
            AssignedControllers = new ObservableWrapper<AssignedControllerViewModel>(assignedControllerViewModels);

            // Any add, remove or move rebuilds the mapping's farm sets from the new list order
            // before validation runs and before change is raised. Listeners therefore always see
            // farm sets that match the list.
            AssignedControllers.CollectionChanged += (sender, args) =>
                                                         {
                                                             RecreateFarmsets();
                                                             Validate();
                                                             OnPropertyChanged("AssignedControllers");
                                                         };

            ShowAddRemoveButtons = true;

            // Ordering buttons show only with two or more aggregated controllers and no load
            // balancing. For example, three aggregated and load balanced hides them, and three
            // aggregated and not load balanced shows them.
            if (AggregatedControllers.Count > 1 && !LoadBalanceAggregatedControllers)
                ShowOrderingButtons = true;
            else
                ShowOrderingButtons = false;

            // Runs once at construction so a mapping that starts with no controllers is reported
            // invalid before any edit.
            Validate();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The name of the aggregation group.
        /// </summary>
        public string AggregationGroupName { get; private set; }

        /// <summary>
        /// All controllers which are aggregated.
        /// </summary>
        public IList<string> AggregatedControllers { get; private set; }

        /// <summary>
        /// All the controllers which are available to be added.
        /// </summary>
        public IEnumerable<FarmViewModel> AllControllers { get; private set; }

        /// <summary>
        /// All assigned controllers.
        /// </summary>
        public ObservableWrapper<AssignedControllerViewModel> AssignedControllers { get; private set; }

        /// <summary>
        /// Checkbox and columns setting. These UI related properties are stored here to not break separation of concerns.
        /// </summary>
        public bool ShowAddRemoveButtons
        {
            get { return showAddRemoveButtons; }

            set 
            {
                showAddRemoveButtons = value;
                OnPropertyChanged("ShowAddRemoveButtons");
            }
        }

        /// <summary>
        /// List ordering settings
        /// </summary>
        public bool ShowOrderingButtons
        {
            get { return showOrderingButtons; }

            set
            {
                showOrderingButtons = value;
                OnPropertyChanged("ShowOrderingButtons");
            }
        }
        #endregion

        /// <summary>
        /// The description for the selected controller.
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                // Same value raises no notification.
                if (value == description)
                    return;

                description = value;

                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Adds the specified controller names to assigned controller view models.
        /// </summary>
        /// <param name="controllerNames"></param>
        public void AddControllers(IEnumerable<string> controllerNames)
        {
            // Names go through the same case-insensitive lookup as the constructor. The lookup
            // builds its whole list before AddRange, so one unknown name throws and adds none of
            // the names.
            AssignedControllers.AddRange(GetAssignedControllerViewModels(controllerNames));
        }

        /// <summary>
        /// The user farm mapping that is being edited.
        /// </summary>
        private UserFarmMappingViewModel UserFarmMappingViewModel { get; set; }

        /// <summary>
        /// Whether loadbalancing between aggregated controllers should occur.
        /// </summary>
        private bool LoadBalanceAggregatedControllers { get; set; }

        /// <summary>
        /// Whether the aggregated controllers have the same resources.
        /// </summary>
        private bool AggregatedControllersAreIdentical { get; set; }

        /// <summary>
        /// Replaces the mapping's FarmSets as a whole, computed from assigned controller names in
        /// their current list order plus the aggregated names. Clearing first keeps sets that no
        /// longer apply from remaining.
        /// </summary>
        private void RecreateFarmsets()
        {
            var provider = new EquivalentFarmSetsProvider(LoadBalanceAggregatedControllers, AggregatedControllersAreIdentical, AggregationGroupName);

            var farmSets = provider.GetFarmSets(AssignedControllers.Select(c => c.Controller.Name).ToList(), AggregatedControllers);
            UserFarmMappingViewModel.FarmSets.Clear();

            UserFarmMappingViewModel.FarmSets.AddRange(farmSets);
        }

        /// <summary>
        /// Validate the control's inputs.
        /// </summary>
        public void Validate()
        {
            // At least one assigned controller is required.
            IsValid = AssignedControllers.Count > 0;

            if (!IsValid)
                InvalidReason = Resources.AssignControllersPage_SpecifyController_ErrorText;
        }

        /// <summary>
        /// Case is ignored both when finding the controller and when deciding whether it is
        /// aggregated, so "A" and "a" are treated as the same controller.
        /// </summary>
        private IList<AssignedControllerViewModel> GetAssignedControllerViewModels(IEnumerable<string> assignedControllers)
        {
            // The list of all the controllers is found for each assigned controller name. This is done so the user can be presented with additional information about the controller.
            return
                assignedControllers.Select(
                    ac =>                                
                    new AssignedControllerViewModel
                        {
                            Controller = AllControllers.First(c => c.Name.Equals(ac, StringComparison.OrdinalIgnoreCase)),
                            IsAggregated = AggregatedControllers.Contains(ac, StringComparer.OrdinalIgnoreCase)
                        })
                    .ToList();
        }

        #region Private/Protected/Internal Fields
        private AssignedControllerViewModel selectedItem;
        private string description;
        private bool showAddRemoveButtons;
        private bool showOrderingButtons;
        private ICommand addControllerCommand;
        private ICommand removeControllerCommand;
        private ICommand moveControllerUpCommand;
        private ICommand moveControllerDownCommand;
        #endregion

        #region Commands

        public ICommand AddControllerCommand
        {
            // Each command is created on first access and the same instance is returned
            // afterwards.
            get { return addControllerCommand ?? (addControllerCommand = new AssignControllerCommand(this)); }
        }

        public ICommand RemoveControllerCommand
        {
            get { return removeControllerCommand ?? (removeControllerCommand = new RemoveCommand<AssignedControllerViewModel>(this)); }
        }

        public ICommand MoveControllerUpCommand
        {
            get { return moveControllerUpCommand ?? (moveControllerUpCommand = new MoveUpCommand<AssignedControllerViewModel>(this)); }
        }

        public ICommand MoveControllerDownCommand
        {
            get { return moveControllerDownCommand ?? (moveControllerDownCommand = new MoveDownCommand<AssignedControllerViewModel>(this)); }
        }
        #endregion

        #region List

        public AssignedControllerViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Notifies only when a different item is selected.
                if (selectedItem != value)
                {
                    selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public bool HasSelectedItem
        {
            get { return SelectedItem != null; }
        }

        /// <summary>
        /// Returns the same collection as AssignedControllers, so the generic remove and move
        /// commands acting on Items trigger the farm-set rebuild above.
        /// </summary>
        public Collection<AssignedControllerViewModel> Items
        {
            get { return AssignedControllers; }
        }
        #endregion        
    }
}
