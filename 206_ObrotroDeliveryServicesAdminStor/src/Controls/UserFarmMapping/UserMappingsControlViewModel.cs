using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    /// <summary>
    /// Allows user to add and edit user farm mapping.
    /// </summary>
    public class UserMappingsControlViewModel : ControlViewModelBase, IAddEditRemoveListViewModel<UserFarmMappingViewModel>
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mappings">The mapping that is being worked on.</param>
        /// <param name="aggregatedControllers">Controllers which are aggregated.</param>
        /// <param name="aggregationGroupName">The name of the aggregation group.</param>
        /// <param name="loadBalanceAggregatedControllers">Whether aggregated controllers should be loadbalanced.</param>
        /// <param name="aggregatedControllersAreIdentical">Whether aggregated controllers have the same resources.</param>
        /// <param name="controllers">The controllers based on the currently selected delivery controller platform.</param>
        /// <param name="messageBoxProvider"></param>
        public UserMappingsControlViewModel(List<UserFarmMappingViewModel> mappings,
            List<string> aggregatedControllers,
            string aggregationGroupName,
            bool loadBalanceAggregatedControllers,
            bool aggregatedControllersAreIdentical,
            IList<FarmViewModel> controllers,
            ISimpleMessageBoxProvider messageBoxProvider)
        {
            // Arguments are stored as given, without null checks, unlike
            // AssignControllersControlViewModel.
            AggregatedControllers = aggregatedControllers;
            AggregationGroupName = aggregationGroupName;
            LoadBalanceAggregatedControllers = loadBalanceAggregatedControllers;
            AggregatedControllersAreIdentical = aggregatedControllersAreIdentical;
            Controllers = controllers;
            // The generic remove and move commands act on this wrapper through Items.
            UserFarmMappingViewModels = new ObservableWrapper<UserFarmMappingViewModel>(mappings);
            MessageBoxProvider = messageBoxProvider;
        }
        #endregion

        /// <summary>
        /// The name of the aggregation group.
        /// </summary>
        public string AggregationGroupName { get; private set; }

        /// <summary>
        /// Whether the aggregated controllers have the same set of resources
        /// </summary>
        public bool AggregatedControllersAreIdentical { get; private set; }

        /// <summary>
        /// Whether the aggregated controllers should be loadbalanced.
        /// </summary>
        public bool LoadBalanceAggregatedControllers { get; private set; }

        public ISimpleMessageBoxProvider MessageBoxProvider { get; private set; }

        #region Properties

        /// <summary>
        /// All mappings.
        /// </summary>
        public ObservableWrapper<UserFarmMappingViewModel> UserFarmMappingViewModels { get; private set; }

        /// <summary>
        /// All current aggregated controllers.
        /// </summary>
        public List<string> AggregatedControllers { get; set; }

        /// <summary>
        /// The current controllers.
        /// </summary>
        public IList<FarmViewModel> Controllers { get; private set; }

        #endregion

        #region Commands

        public ICommand AddUserMappingCommand
        {
            // Each command is created on first access and then reused. Add and edit use commands
            // specific to mappings, while remove and move use the generic list commands over
            // Items.
            get { return addUserMappingCommand ?? (addUserMappingCommand = new AddUserMappingCommand(this)); }
        }

        public ICommand EditUserMappingCommand
        {
            get { return editUserMappingCommand ?? (editUserMappingCommand = new EditUserMappingCommand(this)); }
        }

        public ICommand RemoveUserMappingCommand
        {
            get { return removeUserMappingCommand ?? (removeUserMappingCommand = new RemoveCommand<UserFarmMappingViewModel>(this)); }
        }

        public ICommand MoveUserMappingUpCommand
        {
            get { return moveUserMappingUpCommand ?? (moveUserMappingUpCommand = new MoveUpCommand<UserFarmMappingViewModel>(this)); }
        }

        public ICommand MoveUserMappingDownCommand
        {
            get { return moveUserMappingDownCommand ?? (moveUserMappingDownCommand = new MoveDownCommand<UserFarmMappingViewModel>(this)); }
        }
        #endregion

        #region List

        public UserFarmMappingViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Notifies even when the same mapping is selected again.
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public bool HasSelectedItem
        {
            get { return SelectedItem != null; }
        }

        public Collection<UserFarmMappingViewModel> Items
        {
            // Same collection as UserFarmMappingViewModels.
            get { return UserFarmMappingViewModels; }
        }
        #endregion

        #region Private/Protected/Internal Fields
        private ICommand editUserMappingCommand;
        private ICommand addUserMappingCommand;
        private ICommand removeUserMappingCommand;
        private ICommand moveUserMappingUpCommand;
        private ICommand moveUserMappingDownCommand;
        private UserFarmMappingViewModel selectedItem;

        #endregion
    }
}
