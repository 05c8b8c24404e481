/*
 * Backs a dialog for editing user-to-farm mappings and farm aggregation. InitializeDialog stores
 * the controllers and turns the stored mappings into editable view models, after checking that
 * they fit the shapes the editor supports. When a check fails, the thrown exception carries a
 * marker in its Data, and the dialog switches to a read-only "too complex" mode instead of
 * failing. Editing happens in a UserMappingsControlViewModel built from this class's aggregation
 * settings, and its collection events keep IsUserMappingConfigured current. SaveChangesInternal
 * snapshots the edited list, GetUserFarmMappings converts it back into a UserFarmMappings object,
 * and EquivalentFarmsSetStateChecks encodes farm set states as bit flags for the consistency
 * check.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Utils;
    using Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers;
    using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
    using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Resources = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.Model.Store;

    public class UserFarmMappingsDialogViewModel : DialogViewModelBase
    {
        #region constants
        /// <summary>
        /// Used as the group name when there are no mappings, or when none of the loaded farm sets
        /// names a group.
        /// </summary>
        public const string DefaultAggregationGroupName = "DefaultAggregationGroup";

        /// <summary>
        /// The key that will be used to attach the IsTooComplex flag to an Exception's Data property.
        /// </summary>
        const string TooComplexExceptionDataKey = "IsTooComplex";
        #endregion

        /// <summary>
        /// The default value to load-balance the controllers when aggregation is enabled.
        /// </summary>
        public static readonly bool DefaultControllerLoadBalance = true;

        /// <summary>
        /// The default value to use in a scenario where all the controllers are identical in the AggregationGroup.
        /// </summary>
        public static readonly bool DefaultControllerIdentical = false;

        #region private data members
        /// <summary>
        /// Backing field for IsAggregationConfigured; it is recomputed from the
        /// AggregatedControllers count on load and on each aggregation update.
        /// </summary>
        private bool isAggregationConfigured;
        private System.Windows.Input.ICommand aggregateResourcesCommand;
        /// <summary>
        /// Backing field for IsUserMappingConfigured; OnMappingsChanged keeps it current as the
        /// user adds or removes mappings.
        /// </summary>
        private bool isUserMappingConfigured;
        private System.Windows.Input.ICommand showUserFarmMappingWizardCommand;
        /// <summary>
        /// Replaced whenever the aggregation changes, so the CollectionChanged handler must move
        /// from the old instance to the new one.
        /// </summary>
        private UserMappingsControlViewModel userMappingsControlViewModel;
        /// <summary>
        /// Set only from the catch block in InitializeDialog, when the loaded mappings fail one of
        /// the complexity checks.
        /// </summary>
        private bool isTooComplex;
        private string complexityErrorMessage;
        #endregion

        /// <summary>
        /// Initializes a new instance of the UserFarmMappingsDialogViewModel class.
        /// </summary>
        public UserFarmMappingsDialogViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
        }

        #region public properties

        /// <summary>
        /// The controllers passed to InitializeDialog; they must be assigned before the control
        /// view model is built, because it receives this list.
        /// </summary>
        public IList<FarmViewModel> Controllers { get; private set; }

        /// <summary>
        /// Primary farm names from the aggregated farm sets, collected case-insensitively when they
        /// are loaded; UpdateControllerAggregation replaces the list with a copy of the caller's
        /// list.
        /// </summary>
        public List<string> AggregatedControllers { get; private set; }

        /// <summary>
        /// Taken from the first farm set that names a group, or DefaultAggregationGroupName; it is
        /// then passed to the control view model and to the farm set provider.
        /// </summary>
        public string AggregationGroupName { get; set; }

        /// <summary>
        /// Holds the loaded mappings until SaveChangesInternal replaces it with a snapshot of the
        /// edited list, which GetUserFarmMappings then converts.
        /// </summary>
        public List<UserFarmMappingViewModel> UserFarmMappingViewModels { get; set; }

        public ICommand AggregateResourcesCommand
        {
            // Created lazily on first read and then reused, so every binding gets the same command
            // instance.
            get { return aggregateResourcesCommand ?? (aggregateResourcesCommand = new AggregateResourcesCommand(this)); }
        }

        public ICommand ShowUserFarmMappingWizardCommand
        {
            get { return showUserFarmMappingWizardCommand ?? (showUserFarmMappingWizardCommand = new ShowUserFarmMappingWizardCommand(this)); }
        }

        public bool IsTooComplex
        {
            get
            {
                return isTooComplex;
            }
            set
            {
                isTooComplex = value;
                // The notification name comes from the exception data key constant, whose text
                // matches this property's name.
                this.InvokePropertyChanged(TooComplexExceptionDataKey);
            }
        }

        public string ComplexityErrorMessage
        {
            get
            {
                return complexityErrorMessage;
            }
            private set
            {
                complexityErrorMessage = value;
                this.InvokePropertyChanged("ComplexityErrorMessage");
            }
        }

        public UserMappingsControlViewModel UserMappingsControlViewModel
        {
            get
            {
                return this.userMappingsControlViewModel;
            }
            private set
            {
                this.userMappingsControlViewModel = value;
                this.InvokePropertyChanged("UserMappingsControlViewModel");
            }
        }

        /// <summary>
        /// Whether or not any UFMs have been configured.
        /// </summary>
        public bool IsUserMappingConfigured
        {
            get
            {
                return isUserMappingConfigured;
            }
            set
            {
                isUserMappingConfigured = value;
                InvokePropertyChanged("IsUserMappingConfigured");
            }
        }

        /// <summary>
        /// Whether or not farm aggregation has been configured.
        /// </summary>
        public bool IsAggregationConfigured
        {
            get
            {
                return isAggregationConfigured;
            }
            set
            {
                isAggregationConfigured = value;
                InvokePropertyChanged("IsAggregationConfigured");
            }
        }

        /// <summary>
        /// Whether or not to load-balance aggregated Controllers. Only applies to scenarios where the
        /// controllers are identical.
        /// </summary>
        public bool LoadBalanceAggregatedControllers { get; set; }

        /// <summary>
        /// Indicates whether or not the aggregated controllers are identical in terms of their resource datasets.
        /// </summary>
        public bool AggregatedControllersAreIdentical { get; set; }
        
        #endregion

        #region public methods

        /// <summary>
        /// Initializes the dialog with the given mapping and controller collection.
        /// </summary>
        /// <param name="mappings">The mapping object providing the existing mapping information.</param>
        /// <param name="controllers">The available controllers.</param>
        public void InitializeDialog(UserFarmMappings mappings, IList<FarmViewModel> controllers)
        {
            // A null mappings object is an error, but an empty one is allowed and gets the default
            // aggregation settings.
            if (mappings == null)
            {
                throw new ArgumentNullException("mappings");
            }

            // At least one controller is required; a null or empty list is rejected before any
            // state changes.
            if (controllers == null || controllers.Count == 0)
            {
                throw new ArgumentOutOfRangeException("controllers");
            }

            // Must come before SetUserFarmMappingViewModels, which passes this.Controllers into
            // the new control view model.
            this.Controllers = controllers;
            
            try
            {
                SetUserFarmMappingViewModels(mappings);
            }
            catch (Exception exception)
            {
                // Only exceptions tagged with the IsTooComplex key are handled here. Any other
                // exception is rethrown with its original stack.
                if (exception.Data[TooComplexExceptionDataKey] != null)
                {
                    // In too-complex mode the control view model is never created. The dialog
                    // shows the check's message and clears the description, empty lists keep
                    // GetUserFarmMappings from converting anything, and hiding Cancel leaves the
                    // user only the accept path.
                    this.ComplexityErrorMessage = exception.Message;
                    this.IsTooComplex = true;
                    this.Description = null;
                    this.AggregatedControllers = new List<string>();
                    this.UserFarmMappingViewModels = new List<UserFarmMappingViewModel>();
                    this.CancelButtonVisibility = Visibility.Collapsed;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the user farm mappings.
        /// </summary>
        /// <returns>The farm mappings.</returns>
        public UserFarmMappings GetUserFarmMappings()
        {
            // Converts each current view model through GetUserFarmMapping. In too-complex mode the
            // list is empty, so the result holds no mappings.
            UserFarmMappings userFarmMappings = new UserFarmMappings();

            userFarmMappings.AddUserFarmMappings(this.UserFarmMappingViewModels.Select(this.GetUserFarmMapping).ToArray());

            return userFarmMappings;
        }
        #endregion

        protected override void ValidateInternal()
        {
            // The too-complex view offers no editing, so validation always passes to let the
            // dialog close.
            if (this.IsTooComplex)
            {
                this.IsValid = true;
                return;
            }
            
            // Aggregating controllers with no user mapping to use them is rejected with a resource
            // message.
            if (this.IsAggregationConfigured && !this.IsUserMappingConfigured)
            {
                this.IsValid = false;
                this.InvalidReason = Resources.UserFarmMappingsDialog_RequireUserMapping_InvalidReasonText;
                return;
            }

            this.IsValid = true;
        }

        protected override void SaveChangesInternal()
        {
            // Skipped in too-complex mode because UserMappingsControlViewModel is not created
            // there. ToList takes a snapshot, so later edits in the control do not change what is
            // saved.
            if (!IsTooComplex)
            {
                this.UserFarmMappingViewModels = this.UserMappingsControlViewModel.UserFarmMappingViewModels.ToList();
            }
        }

        #region private methods
        /// <summary>
        /// Converts a UserFarmMappingViewModel to a UserFarmMapping
        /// </summary>
        /// <param name="mappingViewModel">The UserFarmMappingViewModel to convert.</param>
        /// <returns>An equivalent UserFarmMapping.</returns>
        UserFarmMapping GetUserFarmMapping(UserFarmMappingViewModel mappingViewModel)
        {
            // Name and GroupMembers are carried over as they are, while the farm sets are copied
            // into a fresh EquivalentFarmSets container.
            UserFarmMapping userFarmMapping = new UserFarmMapping()
            {
                Name = mappingViewModel.Name,
                GroupMembers = mappingViewModel.GroupMembers,
                FarmSets = new EquivalentFarmSets()
            };

            userFarmMapping.FarmSets.AddEquivalentFarmSets(mappingViewModel.FarmSets.ToArray());

            return userFarmMapping;
        }
        
        /// <summary>
        /// Converts the UserFarmMappings returned from the Store Service into a list of UserFarmMappingViewModels.Sets
        /// the AggregationGroupName and AggregatedControllers properties to the appropriate values and
        /// changes the IsUserMappingConfigured flag to true.
        /// </summary>
        /// <param name="mappings">The mappings returned from the Store service.</param>
        void SetUserFarmMappingViewModels(UserFarmMappings mappings)
        {
            // With no stored mappings, every aggregation setting takes its default: no aggregated
            // controllers, the default group name, load balancing on and identical off.
            if (mappings.Count == 0)
            {
                this.AggregatedControllers = new List<string>();
                this.UserFarmMappingViewModels = new List<UserFarmMappingViewModel>();
                this.AggregationGroupName = DefaultAggregationGroupName;
                this.LoadBalanceAggregatedControllers = DefaultControllerLoadBalance;
                this.AggregatedControllersAreIdentical = DefaultControllerIdentical;
            }
            else
            {
                // The aggregated controllers are computed before the list is stored. This call may
                // throw a too-complex exception, and it also sets the load-balance and identical
                // flags as a side effect.
                List<UserFarmMappingViewModel> ufmVMs = mappings.Select(ufm => new UserFarmMappingViewModel(ufm)).ToList();
                this.AggregatedControllers = this.GetAggregatedControllersFromUserMappingViewModels(ufmVMs);
                this.UserFarmMappingViewModels = ufmVMs;
                // GetAggregationGroupName returns null when no farm set names a group, so the
                // default name is applied here.
                this.AggregationGroupName = this.GetAggregationGroupName(this.UserFarmMappingViewModels) ?? DefaultAggregationGroupName;
            }

            // Built after every aggregation field is set, because the control view model receives
            // their current values.
            this.UserMappingsControlViewModel = new UserMappingsControlViewModel(
                this.UserFarmMappingViewModels,
                this.AggregatedControllers,
                this.AggregationGroupName,
                this.LoadBalanceAggregatedControllers,
                this.AggregatedControllersAreIdentical,
                this.Controllers,
                this.MessageBoxProvider);

            // Subscribing to the control's collection, not to this class's list, means edits made
            // in the control update IsUserMappingConfigured.
            this.UserMappingsControlViewModel.UserFarmMappingViewModels.CollectionChanged += this.OnMappingsChanged;

            this.IsUserMappingConfigured = mappings.Count > 0;
            this.IsAggregationConfigured = this.AggregatedControllers.Count > 0;
        }
        
        /// <summary>
        /// Attempts to determine the AggregationGroupName from the EquivalenceFarmSets.
        /// If no AggregationGroupName is specified, uses the default aggregation group name.
        /// </summary>
        /// <param name="userFarmMappingViewModels">The UserFarmViewModels to get the aggregation group name from.</param>
        /// <returns>The aggregation group name.</returns>
        string GetAggregationGroupName(IEnumerable<UserFarmMappingViewModel> userFarmMappingViewModels)
        {
            // Returns the first non-empty group name in mapping order, or null. The earlier checks
            // already reject data with more than one distinct name.
            return
                userFarmMappingViewModels.SelectMany(ufm => ufm.FarmSets)
                                         .Where(fs => !string.IsNullOrEmpty(fs.AggregationGroupName))
                                         .Select(fs => fs.AggregationGroupName)
                                         .FirstOrDefault();
        }

        /// <summary>
        /// Updates the IsUserMappingConfigured flag as appropriate.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The notify collection changed event arguments.</param>
        void OnMappingsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // An Add always leaves at least one item, so the flag can be set without counting. For
            // remove, reset and other actions the sender's count decides, and a sender of any
            // other type clears the flag.
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                this.IsUserMappingConfigured = true;
            }
            else
            {
                var collection = sender as ObservableWrapper<UserFarmMappingViewModel>;
                this.IsUserMappingConfigured = collection != null && collection.Count > 0;
            }
        }
        #endregion

        #region command methods

        /// <summary>
        /// Updates the list of controllers that have been aggregated.
        /// </summary>
        /// <param name="aggregated">The aggregated controllers.</param>
        /// <param name="loadBalanceControllers">Whether or not to load balance the controllers.  Only valid for controllers that are identical.</param>
        /// <param name="controllersAreIdentical">Whether or not the controllers are identical in all respects.</param>
        public void UpdateControllerAggregation(List<string> aggregated, bool loadBalanceControllers, bool controllersAreIdentical)
        {
            // The list is copied below, so later changes to the caller's list do not affect this
            // dialog.
            if (aggregated == null)
            {
                throw new ArgumentNullException("aggregated");
            }

            this.AggregatedControllers = new List<string>(aggregated);
            this.IsAggregationConfigured = this.AggregatedControllers.Count > 0;
            this.LoadBalanceAggregatedControllers = loadBalanceControllers;
            this.AggregatedControllersAreIdentical = controllersAreIdentical;

            // One provider serves every mapping, so all of them get farm sets built with the same
            // load-balance, identical and group settings.
            EquivalentFarmSetsProvider equivalentFarmSetsProvider = new EquivalentFarmSetsProvider(
                this.LoadBalanceAggregatedControllers, 
                this.AggregatedControllersAreIdentical, 
                this.AggregationGroupName);

            if (this.UserFarmMappingViewModels.Count > 0)
            {
                foreach (UserFarmMappingViewModel userFarmMappingViewModel in this.UserFarmMappingViewModels)
                {
                    // The mapping's primary farms from all its sets are kept, and its sets are
                    // rebuilt from them against the new aggregated list. Backup farms are dropped,
                    // but loading already rejects data that has any.
                    List<string> primaryFarms = userFarmMappingViewModel.FarmSets.SelectMany(fs => fs.PrimaryFarms).ToList();
                    List<EquivalentFarmSet> farmSets =
                        equivalentFarmSetsProvider.GetFarmSets(
                            primaryFarms,
                            this.AggregatedControllers);

                    userFarmMappingViewModel.FarmSets.Clear();
                    userFarmMappingViewModel.FarmSets.AddRange(farmSets);
                }
            }

            // The handler is detached from the old control's collection before it is replaced, so
            // a stale instance cannot change IsUserMappingConfigured. This method needs a control
            // view model, so it requires a successful InitializeDialog that was not too complex.
            this.UserMappingsControlViewModel.UserFarmMappingViewModels.CollectionChanged -= this.OnMappingsChanged;
            this.UserMappingsControlViewModel = new UserMappingsControlViewModel(
                this.UserFarmMappingViewModels,
                this.AggregatedControllers,
                this.AggregationGroupName,
                this.LoadBalanceAggregatedControllers,
                this.AggregatedControllersAreIdentical,
                this.Controllers,
                this.MessageBoxProvider);
            // The same subscription as in SetUserFarmMappingViewModels, so the new control keeps
            // the configured flag in sync.
            this.UserMappingsControlViewModel.UserFarmMappingViewModels.CollectionChanged += this.OnMappingsChanged;
        }
        #endregion
        #region checks for falgsets

        /// <summary>
        /// Verify whether any UserMapping have problems, such as having backup farms, having multiple aggregation groups
        /// </summary>
        /// <param name="mappingViewModels">The mappings to check.</param>
        /// <returns>The aggregated controllers.</returns>
        private List<string> GetAggregatedControllersFromUserMappingViewModels(IList<UserFarmMappingViewModel> mappingViewModels) {
            // Rejects a mapping that has two or more farm sets each holding more than one primary
            // farm. For example, sets {A,B} and {C,D} fail, while {A,B} and {C} pass because only
            // one set has several farms.
            bool hasUfmWithMultipleEfsWithMultiplePrimaryFarms = mappingViewModels.Any(ufm => ufm.FarmSets.Count(efs => efs.PrimaryFarms.Count > 1) > 1);
            if (hasUfmWithMultipleEfsWithMultiplePrimaryFarms) {
                Logger.TraceError("[UserFarmMappingsDialogViewModel::GetAggregatedControllersFromUserMappingViewModel] Error: Too complex to edit because at least one UFM has multiple EFS with more than 1 farm");
                var exception = new Exception(Resources.UserFarmMappingsDialog_TooComplexToEditDueToUfmMultipleEfsFarms_Error);
                exception.Data[TooComplexExceptionDataKey] = true;
                throw exception;
            }

            // Flattens the farm sets of every mapping, so the remaining checks look across
            // mappings and not only within one.
            List<EquivalentFarmSet> allEquivalentFarmSets =
                mappingViewModels.SelectMany(ufm => ufm.FarmSets).ToList();

            // Any backup farm on any set makes the data too complex.
            if (allEquivalentFarmSets.Any(efs => efs.BackupFarms.Count > 0)) {
                Logger.TraceError("[UserFarmMappingsDialogViewModel::GetAggregatedControllersFromUserMappingViewModel] Error: Too complex to edit because of the presence of backup farms");
                var exception = new Exception(Resources.UserFarmMappingsDialog_TooComplexToEditDueToBackupFarms_Error);
                exception.Data[TooComplexExceptionDataKey] = true;
                throw exception;
            }

            // A farm set with a non-empty group name counts as aggregated, and only these sets
            // supply the aggregated controllers and flags.
            List<EquivalentFarmSet> equivalentFarmSets =
                    allEquivalentFarmSets.Where(efs => !string.IsNullOrEmpty(efs.AggregationGroupName)).ToList();

            // Distinct uses the default ordinal comparer, so names that differ only in case count
            // as different groups and cause the exception below.
            List<string> aggregationGroupNames =
                equivalentFarmSets.Select(efs => efs.AggregationGroupName).Distinct().ToList();

            if (aggregationGroupNames.Count > 1)
            {
                Logger.TraceError("[UserFarmMappingsDialogViewModel::GetAggregatedControllersFromUserMappingViewModel] Error: Too complex to edit because of multiple aggregation groups");
                var exception = new Exception(Resources.UserFarmMappingsDialog_TooComplexToEditDueToMultipleAggregationGroups_Error);
                exception.Data[TooComplexExceptionDataKey] = true;
                throw exception;
            }

            // Runs after the group-name check and across all sets, aggregated or not, so one farm
            // used in conflicting ways is caught.
            CheckPrimaryFarmsForConsistency(allEquivalentFarmSets);

            // The case-insensitive set drops duplicates, so a farm listed in several aggregated
            // sets, for example "A" and "a", appears only once.
            HashSet<string> aggregatedControllers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (equivalentFarmSets.Count > 0)
            {
                aggregatedControllers.AddRange(equivalentFarmSets.SelectMany(efs => efs.PrimaryFarms));
            }

            // Attempt to normalize the load-balance and identical flags by selecting them from the first
            // aggregated EFS.
            EquivalentFarmSet resultFarmSet = equivalentFarmSets.FirstOrDefault();
            // The consistency check has already made sure that aggregated sets agree on these
            // flags for each shared farm, so the first set stands for them.
            if(resultFarmSet != null)
            {
                LoadBalanceAggregatedControllers = (resultFarmSet.LoadBalanceMode == LoadBalanceMode.LoadBalanced);
                AggregatedControllersAreIdentical = resultFarmSet.FarmsAreIdentical;
            }
            else
            {
                LoadBalanceAggregatedControllers = DefaultControllerLoadBalance;
                AggregatedControllersAreIdentical = DefaultControllerIdentical;
            }

            // The result can be empty, which leaves IsAggregationConfigured false in the caller.
            return aggregatedControllers.ToList();
        }

        /// <summary>
        /// Ensures that the primary farms in the given EFS are consistent with respect to
        /// load-balance, identical and aggregation states.
        /// </summary>
        /// <param name="equivalentFarmSets">The farm sets to check.</param>
        private void CheckPrimaryFarmsForConsistency(IEnumerable<EquivalentFarmSet> equivalentFarmSets)
        {
            // Maps each primary farm name, case-insensitively, to the combined state flags of the
            // first farm set it was seen in. Every later set that lists the farm is compared
            // against that first entry.
            Dictionary<string, int> farmNamesToBitMappings = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach (EquivalentFarmSet farmSet in equivalentFarmSets)
            {
                // Each getter returns exactly one bit from its pair, so the combined value holds
                // three bits.
                int identicalState = EquivalentFarmsSetStateChecks.GetIdenticalState(farmSet);
                int loadBalanceState = EquivalentFarmsSetStateChecks.GetLoadBalanceState(farmSet);
                int aggregationState = EquivalentFarmsSetStateChecks.GetAggregationState(farmSet);

                foreach (var primaryFarm in farmSet.PrimaryFarms)
                {
                    int farmStates;
                    if (!farmNamesToBitMappings.TryGetValue(primaryFarm, out farmStates))
                    {
                        // For example, an aggregated, load-balanced, identical set stores 16|4|1 =
                        // 21 for each of its farms.
                        farmStates = identicalState | loadBalanceState | aggregationState;
                        farmNamesToBitMappings[primaryFarm] = farmStates;
                    }
                    else
                    {
                        // Masking keeps only the aggregation pair. If the stored 21 meets a
                        // non-aggregated set (32), 21 & 48 = 16 does not equal 32, so the farm is
                        // in conflicting states and the exception is thrown.
                        if (!(aggregationState.IsSameAggregationState(farmStates)))
                        {
                            Logger.TraceError("[UserFarmMappingsDialogViewModel::CheckPrimaryFarmsForConsistency] Error: Too complex to edit because of differing aggregation states");
                            var exception = new Exception(Resources.UserFarmMappingsDialog_TooComplexToEditDueToFarmsInDifferingAggregationStates_Error);
                            exception.Data[TooComplexExceptionDataKey] = true;
                            throw exception;
                        }

                        // Identical and load-balance settings must match only when the farm is
                        // aggregated in both places. Two non-aggregated uses may differ in these
                        // settings without error.
                        if (aggregationState == EquivalentFarmsSetStateChecks.IsAggregated)
                        {
                            if (!(identicalState.IsSameIdenticalState(farmStates)) ||
                                !(loadBalanceState.IsSameLoadBalanceState(farmStates)))
                            {
                                Logger.TraceError("[UserFarmMappingsDialogViewModel::CheckPrimaryFarmsForConsistency] Error: Too complex to edit because of differing farmset states");
                                var exception = new Exception(Resources.UserFarmMappingsDialog_TooComplexToEditDueToFarmsInDifferingStates_Error);
                                exception.Data[TooComplexExceptionDataKey] = true;
                                throw exception;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Encodes three yes/no properties of a farm set as mutually exclusive bit pairs. OR-ing one
    /// value from each pair gives a combined state, and the IsSame* extensions mask one pair out of
    /// it for comparison.
    /// </summary>
    internal static class EquivalentFarmsSetStateChecks
    {
        #region Bit Flags
        /// <summary>
        /// Bits 0 and 1 form the identical pair. Exactly one of them is set in a combined state.
        /// </summary>
        internal const int IsIdentical = 1;
        internal const int IsNotIdentical = 1 << 1;
        /// <summary>
        /// Bits 2 and 3 form the load-balance pair.
        /// </summary>
        internal const int IsLoadBalanced = 1 << 2;
        internal const int IsNotLoadBalanced = 1 << 3;
        /// <summary>
        /// Bits 4 and 5 form the aggregation pair, checked first because the other two pairs matter
        /// only for aggregated farms.
        /// </summary>
        internal const int IsAggregated = 1 << 4;
        internal const int IsNotAggregated = 1 << 5;
        #endregion

        /// <summary>
        /// Get the sanitized AggregationState.
        /// </summary>
        /// <param name="farmSet">The EFS to check.</param>
        /// <returns>The state of aggregation.</returns>
        internal static int GetAggregationState(EquivalentFarmSet farmSet)
        {
            // A null or empty group name means the set is not aggregated. Any other name, whatever
            // its text, means it is aggregated.
            return string.IsNullOrEmpty(farmSet.AggregationGroupName) ? IsNotAggregated : IsAggregated;
        }


        /// <summary>
        /// Any LoadBalanceMode other than LoadBalanced maps to IsNotLoadBalanced.
        /// </summary>
        internal static int GetLoadBalanceState(EquivalentFarmSet farmSet)
        {
            return farmSet.LoadBalanceMode == LoadBalanceMode.LoadBalanced ? IsLoadBalanced : IsNotLoadBalanced;
        }


        /// <summary>
        /// Maps the set's FarmsAreIdentical value to one bit of the identical pair.
        /// </summary>
        internal static int GetIdenticalState(EquivalentFarmSet farmSet)
        {
            return farmSet.FarmsAreIdentical ? IsIdentical : IsNotIdentical;
        }

        /// <summary>
        /// Compares the state on the left with only the aggregation bits of the combined value on
        /// the right. For example, 16.IsSameAggregationState(21) is true because 21 &amp; 48 = 16.
        /// </summary>
        internal static bool IsSameAggregationState(this int theDesiredState, int theStateToCheck)
        {
            return theDesiredState == (theStateToCheck & (IsAggregated | IsNotAggregated));
        }

        /// <summary>
        /// The same masking for the identical pair: 2.IsSameIdenticalState(21) is false because 21
        /// &amp; 3 = 1.
        /// </summary>
        internal static bool IsSameIdenticalState(this int theDesiredState, int theStateToCheck)
        {
            return theDesiredState == (theStateToCheck & (IsIdentical | IsNotIdentical));
        }

        /// <summary>
        /// The same masking for the load-balance pair: 4.IsSameLoadBalanceState(21) is true because
        /// 21 &amp; 12 = 4.
        /// </summary>
        internal static bool IsSameLoadBalanceState(this int theDesiredState, int theStateToCheck)
        {
            return theDesiredState == (theStateToCheck & (IsLoadBalanced | IsNotLoadBalanced));
        }
    }
}
