/*
 * Drives a four-page setup wizard (license, prerequisites, summary, commit) over an install model
 * and install provider resolved from a Unity container, and exposes the properties the page
 * templates bind to. Role groups in the install model are mirrored into role view models.
 * Selecting a role adds it to SelectedRoles and merges its missing prerequisites into
 * Prerequisites, whose count decides whether the prerequisites page can be reached. The summary
 * page rebuilds role and prerequisite lists and a FlowDocument from that selection. Entering the
 * commit page starts the install and counts activated items as progress, and status updates and
 * completion outcomes go through Dispatch before they touch bound properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.Windows.Controls.PropertyEditors;
using Obrotro.Windows.Input;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class GuiModel : DataModel
    {
        #region Members

        /// <summary>
        /// Collaborators resolved once in the constructor and kept for the model's lifetime;
        /// GetResource checks _resources for null before using it.
        /// </summary>
        private IInstallModel _installModel;
        private IInstallProvider _installProvider;
        private IHaveResources _resources;
        private IUnityContainer _container;

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters here. The instance is registered before anything else is resolved, so
        /// objects resolved afterwards can obtain this GuiModel from the container or
        /// ServiceLocator. InitializeProperties runs before CreateEditions because the RoleGroups
        /// handler attached above writes into the collections it creates. The wizard is started
        /// last, once commands and pages exist.
        /// </summary>
        public GuiModel(IUnityContainer container)
        {
            _container = container;

            container.RegisterInstance(typeof(GuiModel), this);
            ServiceLocator.RegisterService(typeof(GuiModel), this);

            CxmiLog.Instance.Write(LogCategory.Verbose, "GUI: Resolving install model");
            _installModel = container.Resolve<IInstallModel>();
            _installModel.PropertyChanged += (sender, e) => InstallModelPropertyChanged(e);
            _installModel.RoleGroups.CollectionChanged += RoleGroupsChanged;

            Strings = container.Resolve<ResourceStringModel>();

            _installProvider = container.Resolve<IInstallProvider>();
            // Dispatch runs the copy inline when already on the model's dispatcher and marshals it
            // otherwise, so the provider can raise status events from any thread.
            _installProvider.InstallStatusChanged += (sender, e) => Dispatch(() =>
            {
                InstallStatusText = e.Text;
                InstallStatusValue = e.Value;
                InstallStatusTotal = e.Total;
            });

            _resources = container.Resolve<IHaveResources>();

            InitializeProperties();
            CreateEditions();
            CreateCommands();
            CreateWizard();

            // Attached only after the wizard exists; changes to the flags listed in
            // GuiModelPropertyChanged then call UpdateWizard, which also tolerates a null Wizard.
            PropertyChanged += (sender, e) => GuiModelPropertyChanged(e);

            Wizard.Start();
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Only these four properties feed page state (the license Next button, prerequisites page
        /// selectability and the commit page's finish state), so other property changes do not
        /// refresh the wizard.
        /// </summary>
        private void GuiModelPropertyChanged(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "EulaAgreedTo":
                case "OutstandingPrerequisites":
                case "InstallSucceeded":
                case "RebootRequested":
                    UpdateWizard();
                    break;
            }
        }

        /// <summary>
        /// Mode is stored on the install model, so its change is re-raised under GuiModel's own
        /// Mode property for bindings here, then the wizard refreshes because the license,
        /// prerequisites and summary pages all read Mode.
        /// </summary>
        private void InstallModelPropertyChanged(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Mode":
                    SendPropertyChanged("Mode");
                    UpdateWizard();
                    break;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Compares the calling thread's dispatcher with the one this model belongs to: from
        /// another thread the action goes through SafeInvoke, and on the same thread it runs
        /// immediately.
        /// </summary>
        private void Dispatch(Action action)
        {
            if (Dispatcher.CurrentDispatcher != Dispatcher)
                Dispatcher.SafeInvoke(action);
            else
                action();
        }

        public void RefreshPrerequisites()
        {
            _installModel.Refresh();
        }

        /// <summary>
        /// Asks for confirmation unless the install has already finished; once Finished is true,
        /// cancelling proceeds without a prompt.
        /// </summary>
        public void Cancel()
        {
            Cancel(!Finished);
        }

        /// <summary>
        /// Does nothing while an install is running or after an earlier cancel succeeded. Answering
        /// No, which is also the default button, leaves all state untouched; otherwise the install
        /// model is cancelled and IsCancelled is set.
        /// </summary>
        public void Cancel(bool promptUser)
        {
            if (IsCancelled) return;
            if (IsInstalling) return;

            if (promptUser)
            {
                var result = MessageBox.Show(CxmiResourceManager.GetString("AreYouSureYouWantToCancel"), CxmiResourceManager.GetString("ObrotroServerRoles"),
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);

                if (result == MessageBoxResult.No)
                    return;
            }

            _installModel.Cancel();
            IsCancelled = true;
        }

        /// <summary>
        /// The wizard's cancel goes through Cancel(), so the prompt and the installing guard apply,
        /// and the function returns true whether or not the user confirmed. Finish only sets
        /// Exited.
        /// </summary>
        private void CreateWizard()
        {
            var newWizard = new Wizard
            {
                IsOrientationPaneVisible = false,
                FinishButton = {Text = CxmiResourceManager.GetString("Finish")},
                CancelFunc = wizard =>
                {
                    Cancel();
                    return (true);
                },
                FinishFunc = wizard => Exited = true
            };

            Wizard = newWizard;

            // CreateWizardPages is an iterator, so the page objects are built as InitializePages
            // enumerates them.
            Wizard.InitializePages(CreateWizardPages());
        }

        /// <summary>
        /// Yields the pages in wizard order. Each page's content uses a template looked up by the
        /// page Name, so a page name must match a resource key. UpdateAction recomputes buttons and
        /// selectability from current state each time it is invoked.
        /// </summary>
        private IEnumerable<PropertyEditorPage> CreateWizardPages()
        {
            yield return new WizardPage
            {
                Name = "EulaPage",
                InstructionText = CxmiResourceManager.GetString("LicenseAgreement"),
                FinishButton = {IsVisible = false},
                ContentFunc = page => CreatePageContent(page.Name),
                UpdateAction = page =>
                {
                    // The license page is only selectable in Install mode; in Modify or Uninstall
                    // it cannot be reached.
                    page.IsSelectable = Mode == InstallMode.Install;
                    page.NextButton.IsEnabled = EulaAgreedTo;
                }
            };

            yield return new WizardPage
            {
                Name = "PrerequisitesPage",
                InstructionText = CxmiResourceManager.GetString("ReviewPrerequisites"),
                FinishButton = {IsVisible = false},
                ContentFunc = page => CreatePageContent(page.Name),
                UpdateAction = page => page.IsSelectable = page.IsSelected || (Mode == InstallMode.Install || Mode == InstallMode.Modify) && ShouldShowPrerequisitesPage(),
                DeselectedAction = page => page.IsSelectable = (Mode == InstallMode.Install || Mode == InstallMode.Modify) && ShouldShowPrerequisitesPage()
            };

            // Entering the page and each update rebuild the summary lists from SelectedRoles and
            // Prerequisites, so selections changed on earlier pages are reflected. Back is
            // disabled in Uninstall mode, where neither earlier page is selectable.
            yield return new WizardPage // SUMMARY PAGE
            {
                Name = "SummaryPage",
                InstructionText = Strings.SummaryPageInstructionText,
                FinishButton = {IsVisible = false},
                NextButton = {IsVisible = true, Text = Strings.SummaryPageButtonText},
                ContentFunc = page => CreatePageContent(page.Name),
                SelectedAction = page => UpdateSummaryPageLists(),
                UpdateAction = page =>
                {
                    page.BackButton.IsEnabled = Mode != InstallMode.Uninstall;
                    page.InstructionText = Strings.SummaryPageInstructionText;
                    page.NextButton.Text = Strings.SummaryPageButtonText;

                    UpdateSummaryPageLists();
                }
            };

            // Selecting this page starts the install. Back, Next and Cancel are hidden so the user
            // cannot leave mid-install, and Finish appears only once Finished is set.
            var commitPage = new WizardPage // COMMIT PAGE
            {
                Name = "CommitPage",
                InstructionText = CxmiResourceManager.GetString("UpdatingServerRoles"),
                FinishButton = {IsVisible = false},
                BackButton = {IsVisible = false},
                NextButton = {IsVisible = false},
                ContentFunc = page => CreatePageContent(page.Name),
                SelectedAction = page => BeginInstall(),
                UpdateAction = page =>
                {
                    page.InstructionText = Strings.CommitPageInstructionText;

                    // Until the install completes, the page only refreshes its instruction text.
                    if (!Finished)
                        return;

                    page.FinishButton.IsVisible = true;
                    page.FinishButton.IsEnabled = true;
                    page.FinishButton.Text = CxmiResourceManager.GetString("Finish");
                }
            };
            commitPage.CancelButton.IsVisible = false;

            yield return commitPage;
        }

        /// <summary>
        /// Wizard stays null until CreateWizard assigns it, and the role selection handlers can
        /// reach this method earlier, during construction.
        /// </summary>
        public void UpdateWizard()
        {
            if (Wizard != null) Wizard.Update();
        }

        /// <summary>
        /// Returns true if the prerequisites page of the wizard should show.
        /// </summary>
        private bool ShouldShowPrerequisitesPage()
        {
            // Example: Install mode with two outstanding prerequisites gives true; Uninstall gives
            // false whatever remains outstanding.
            return Mode != InstallMode.Uninstall && OutstandingPrerequisites;
        }

        /// <summary>
        /// Wraps this model in a ContentControl so the page's DataTemplate, keyed by the page name,
        /// binds directly to GuiModel properties; with no resource provider the template is null.
        /// Focusable is off so the wrapper itself does not take keyboard focus.
        /// </summary>
        private object CreatePageContent(string contentTemplateName)
        {
            var contentControl = new ContentControl
            {
                Content = this,
                ContentTemplate = (DataTemplate)GetResource(contentTemplateName),
                Focusable = false
            };
            return contentControl;
        }

        private object GetResource(string resourceKey)
        {
            if (null != _resources)
            {
                return _resources.GetResource(resourceKey);
            }
            return null;
        }

        /// <summary>
        /// Auto-selects the only edition when exactly one exists; with zero or several editions
        /// nothing is selected here.
        /// </summary>
        private void CreateEditions()
        {
            if (_installModel.Editions.Count == 1)
            {
                _installModel.SelectEdition(_installModel.Editions[0]);
            }
        }

        private void CreateCommands()
        {
            // The command parameter is ignored; executing the command only calls
            // _installModel.Refresh.
            RefreshCommand = new RelayCommand(o => RefreshPrerequisites());
        }

        private void InitializeProperties()
        {
            RoleGroups = new ObservableCollection<RoleGroupViewModel>();
            SelectedRoles = new ObservableCollection<RoleViewModel>();

            Prerequisites = new ObservableCollection<PrerequisiteViewModel>();
            // Any change to Prerequisites recomputes OutstandingPrerequisites from the count:
            // going from 0 to 1 item sets it true, which flips NoOutstandingPrerequisites and
            // refreshes the wizard through GuiModelPropertyChanged.
            Prerequisites.CollectionChanged += (sender, args) => OutstandingPrerequisites = ((Collection<PrerequisiteViewModel>)sender).Count > 0;
            AutoDeployablePrerequisites = new ObservableCollection<PrerequisiteViewModel>();

            IntegratedRoles = new ObservableCollection<RoleViewModel>();
            UnintegratedRoles = new ObservableCollection<RoleViewModel>();

            AttemptedItems = new ObservableCollection<InstallableItemViewModel>();
        }

        #region Role handling

        /// <summary>
        /// Keeps RoleGroups in step with the install model's RoleGroups by creating or tearing down
        /// the matching view models. Move is ignored, so after a move the view-model order can
        /// differ from the model's. Reset only removes the existing view models and clears the
        /// selections.
        /// </summary>
        private void RoleGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    ResetRoles();
                    break;
                case NotifyCollectionChangedAction.Add:
                    // NewItems is cast item by item to IRoleGroup, so an item of another type
                    // throws InvalidCastException.
                    foreach (IRoleGroup roleGroup in e.NewItems)
                    {
                        CreateRoleGroupViewModel(roleGroup);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IRoleGroup roleGroup in e.OldItems)
                    {
                        RemoveRoleGroupViewModelByItem(roleGroup);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (IRoleGroup roleGroup in e.OldItems)
                    {
                        RemoveRoleGroupViewModelByItem(roleGroup);
                    }
                    foreach (IRoleGroup roleGroup in e.NewItems)
                    {
                        CreateRoleGroupViewModel(roleGroup);
                    }
                    break;
            }
        }

        /// <summary>
        /// Removing the group view models detaches every role and deselects the selected ones;
        /// SelectedRoles and AttemptedItems are then cleared so no selection or progress entry
        /// survives a reset.
        /// </summary>
        private void ResetRoles()
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "GUI: Resetting roles");

            RemoveAllRoleGroupViewModels();

            SelectedRoles.Clear();
            AttemptedItems.Clear();
        }

        /// <summary>
        /// Role view models are created and their initial selection applied before the group is
        /// added to RoleGroups, so the group is already populated when it appears in the
        /// collection.
        /// </summary>
        private void CreateRoleGroupViewModel(IRoleGroup roleGroup)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, string.Format("GUI: Create role group {0}", roleGroup.Id));

            var roleGroupVM = new RoleGroupViewModel(roleGroup);

            foreach (var role in roleGroup.Roles)
            {
                var roleVM = CreateRoleViewModel(role);
                roleGroupVM.Roles.Add(roleVM);
            }

            RoleGroups.Add(roleGroupVM);
        }

        private void RemoveAllRoleGroupViewModels()
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "GUI: Removing role groups");

            // Counts down from the original size while always removing index 0, because each
            // removal shifts the remaining items down; with 3 groups it removes RoleGroups[0]
            // three times.
            for (var i = RoleGroups.Count; i > 0; --i)
            {
                RemoveRoleGroupViewModel(RoleGroups[0]);
            }
        }

        private void RemoveRoleGroupViewModelByItem(IRoleGroup old)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, string.Format("GUI: Removing role group {0}", old.Id));

            // Matches by reference on Item; First throws InvalidOperationException if no view
            // model wraps this group.
            var roleGroupVM = RoleGroups.First(where => where.Item == old);

            RemoveRoleGroupViewModel(roleGroupVM);
        }

        /// <summary>
        /// Each role is detached before the Roles collection is cleared, so no RolePropertyChanged
        /// handler remains attached and selected roles give up their prerequisites.
        /// </summary>
        private void RemoveRoleGroupViewModel(RoleGroupViewModel roleGroupVM)
        {
            foreach (var roleVM in roleGroupVM.Roles)
            {
                RemoveRoleViewModel(roleVM);
            }
            roleGroupVM.Roles.Clear();
            RoleGroups.Remove(roleGroupVM);
        }

        /// <summary>
        /// An initially selected role is registered before the PropertyChanged handler is attached,
        /// so the handler does not treat that initial state as a new selection.
        /// </summary>
        private RoleViewModel CreateRoleViewModel(IRole role)
        {
            var roleVM = new RoleViewModel(role, _installModel);
            CxmiLog.Instance.Write(LogCategory.Verbose, string.Format("GUI: Adding role {0} Selected: {1}", role.Id, roleVM.IsSelected));

            if (roleVM.IsSelected)
                OnRoleSelected(roleVM);

            roleVM.PropertyChanged += RolePropertyChanged;

            return roleVM;
        }

        /// <summary>
        /// Deselection here depends on IsSelected, not on membership in SelectedRoles, so a
        /// selected role that OnRoleSelected skipped still runs OnRoleDeselected, and
        /// SelectedRoles.Remove then finds nothing.
        /// </summary>
        private void RemoveRoleViewModel(RoleViewModel roleVM)
        {
            roleVM.PropertyChanged -= RolePropertyChanged;

            if (roleVM.IsSelected)
                OnRoleDeselected(roleVM);
        }

        #endregion

        #region Role event handling

        /// <summary>
        /// The membership checks keep repeated IsSelected notifications from adding a role twice or
        /// removing one that is absent. A role skipped by OnRoleSelected stays out of
        /// SelectedRoles, so a later IsSelected=true notification runs OnRoleSelected again.
        /// </summary>
        private void RolePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var roleVM = sender as RoleViewModel;

            switch (e.PropertyName)
            {
                case "IsSelected":
                {
                    // Role has been newly selected.  Add it to the selected roles, and also
                    // add its prerequisites.
                    if (roleVM.IsSelected && !SelectedRoles.Contains(roleVM))
                        OnRoleSelected(roleVM);

                    // Role has been newly deselected.  Remove it from the selected roles, and
                    // also remove any of its prerequisites that are not required by other
                    // roles.
                    if (!roleVM.IsSelected && SelectedRoles.Contains(roleVM))
                        OnRoleDeselected(roleVM);

                    break;
                }

                case "IsActive":
                {
                    // Role has been newly activated.  (NOTE: No event will indicate when
                    // the item becomes inactive.)
                    if (roleVM.IsSelected && roleVM.IsActive)
                        AddAttemptedItem(roleVM);

                    break;
                }
            }
        }

        /// <summary>
        /// Roles already installed are skipped outside Modify mode, so they add nothing to
        /// SelectedRoles, the summary or the commit counts.
        /// </summary>
        private void OnRoleSelected(RoleViewModel roleVM)
        {
            // Ignore role whose prerequisites are already installed.
            // These may be required by features that the user can
            // select.
            if (roleVM.Item.InstallState == PackageState.Installed && Mode != InstallMode.Modify)
                return;

            CxmiLog.Instance.Write(LogCategory.Verbose, string.Format("GUI: Selected role {0}", roleVM.Item.Id));
            var missingPrerequisites = roleVM.MissingPrerequisites;
            SelectedRoles.Add(roleVM);

            // The comparer matches view models by Item, so when roles A and B are both missing the
            // same prerequisite P, the merge is given a way to treat the two P view models as one
            // entry.
            Prerequisites.AddUnique(missingPrerequisites, (vm1, vm2) => vm1.Item == vm2.Item);
            // The role's MissingPrerequisites collection and each of its current members are
            // watched, so later additions reach Prerequisites and activations count toward
            // progress.
            roleVM.MissingPrerequisites.CollectionChanged += RolePrerequisitesChanged;
            foreach (var prereq in roleVM.MissingPrerequisites)
            {
                prereq.PropertyChanged += RolePrerequisitePropertyChanged;
            }

            UpdateWizard();
        }

        private void OnRoleDeselected(RoleViewModel roleVM)
        {
            // Detaches the same handlers OnRoleSelected attached, so a deselected role's
            // prerequisites no longer report activation here.
            var missingPrerequisites = roleVM.MissingPrerequisites;

            foreach (var prereq in missingPrerequisites)
            {
                prereq.PropertyChanged -= RolePrerequisitePropertyChanged;
            }
            missingPrerequisites.CollectionChanged -= RolePrerequisitesChanged;
            // Remove the role's prerequisites from the total collection.
            Prerequisites.RemoveAll(missingPrerequisites);

            SelectedRoles.Remove(roleVM);

            UpdateWizard();
        }

        /// <summary>
        /// Follows later changes to a selected role's MissingPrerequisites. Only Add and Remove are
        /// handled; Reset, Replace and Move change nothing here.
        /// </summary>
        private void RolePrerequisitesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    // New items merge into Prerequisites with the same Item comparison as
                    // OnRoleSelected, and each one gets the activation handler.
                    Prerequisites.AddUnique(e.NewItems, (vm1, vm2) => vm1.Item == vm2.Item);

                    foreach (PrerequisiteViewModel prereq in e.NewItems)
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, string.Format("GUI: Role prereqs add {0}", prereq.Item.Id));
                        prereq.PropertyChanged += RolePrerequisitePropertyChanged;
                    }

                    break;
                }

                case NotifyCollectionChangedAction.Remove:
                {
                    foreach (PrerequisiteViewModel prereq in e.OldItems)
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, string.Format("GUI: Role prereqs remove {0}", prereq.Item.Id));
                        prereq.PropertyChanged -= RolePrerequisitePropertyChanged;
                    }

                    // Only remove a prerequisite if it is removable, or if it is removable && completed.
                    // We do not allow installed (non-modifiable) prereqs to be removed, but we do
                    // allow completed prereqs to be removed.
                    Prerequisites.RemoveAll(e.OldItems,
                        m  => m.IsModifiable || m.Item.InstallState == PackageState.Legacy,
                        (vm1, vm2) => vm1.Item == vm2.Item);

                    break;
                }
            }
        }

        /// <summary>
        /// Attached only to prerequisite view models, through OnRoleSelected and
        /// RolePrerequisitesChanged.
        /// </summary>
        private void RolePrerequisitePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // We're only listening to these events.  Catch anything else and ignore it.
            var preqVM = sender as InstallableItemViewModel;
            if (null == preqVM) return;

            if (e.PropertyName == "IsActive")
            {
                // Prerequisite has been newly activated.  (NOTE: No event will indicate when
                // the item becomes inactive.)
                if (preqVM.IsSelected && preqVM.IsActive)
                {
                    AddAttemptedItem(preqVM);
                }
                else if (!preqVM.IsActive)
                {
                    // Role has become inactive, so update progress message
                    ProgressMessage = CxmiResourceManager.GetString("Initializing");
                }
            }
        }

        #endregion

        #region Summary/Commit screen handling

        /// <summary>
        /// The section objects are replaced by UpdateSummaryPageLists on each summary refresh
        /// rather than edited in place.
        /// </summary>
        public SummaryPageSection IntegratedRolesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        public SummaryPageSection UnintegratedRolesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        public SummaryPageSection PrerequisitesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        public SummaryPageSection UninstallRolesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Created once, then cleared and refilled by GenerateSummaryDocument, so the property
        /// keeps the same document instance.
        /// </summary>
        public FlowDocument SummaryDocument
        {
            get { return Get<FlowDocument>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Rebuilds the summary from current selections: unintegrated selected roles,
        /// auto-deployable prerequisites, and integrated selected roles with their selected
        /// features one level deeper. Each Has flag is recomputed from its list's count, and
        /// BeginInstall later reads these lists to size AttemptedTotal.
        /// </summary>
        private void UpdateSummaryPageLists()
        {
            // Make a summary of the unintegrated roles, if any are selected.
            UnintegratedRoles.Clear();
            UnintegratedRoles.AddWhereEnum(SelectedRoles, role => !role.IsFullyIntegrated);
            HasUnintegratedRoles = (UnintegratedRoles.Count > 0);

            UnintegratedRolesSection = new SummaryPageSection
                {HeaderText = Strings.SummaryPageInstallActionText, SubtitleText = CxmiResourceManager.GetString("RolesAndSubcomponents")};
            foreach (var role in UnintegratedRoles)
            {
                UnintegratedRolesSection.Items.Add(new SummaryPageItem {DisplayName = role.DisplayName, Level = 1});
            }

            // Make a list of prerequisites that will be automatically deployed.
            AutoDeployablePrerequisites.Clear();
            // Casts each Item to IPrerequisite, so an item of another type throws
            // InvalidCastException; only items whose RequiredAction is AutoDeploy are kept.
            AutoDeployablePrerequisites.AddWhereEnum(Prerequisites, prerequisite => ((IPrerequisite)prerequisite.Item).RequiredAction == PrerequisiteType.AutoDeploy);
            HasAutoDeployPrerequisites = (AutoDeployablePrerequisites.Count > 0);

            PrerequisitesSection = new SummaryPageSection
                {HeaderText = Strings.SummaryPageInstallActionText, SubtitleText = CxmiResourceManager.GetString("Prerequisites")};
            foreach (var prereq in AutoDeployablePrerequisites)
            {
                PrerequisitesSection.Items.Add(new SummaryPageItem {DisplayName = prereq.DisplayName, Level = 1});
            }

            // Make a summary of the integrated roles, if any are selected.
            IntegratedRoles.Clear();
            IntegratedRoles.AddWhere(SelectedRoles, role => role.IsFullyIntegrated);
            HasIntegratedRoles = (IntegratedRoles.Count > 0);

            IntegratedRolesSection = new SummaryPageSection
                {HeaderText = Strings.SummaryPageInstallActionText, SubtitleText = CxmiResourceManager.GetString("RolesAndSubcomponents")};
            // Example: an integrated role R with selected features F1 and F2 yields item R at
            // level 1, followed by F1 and F2 at level 2.
            foreach (RoleViewModel role in IntegratedRoles)
            {
                IntegratedRolesSection.Items.Add(new SummaryPageItem {DisplayName = role.DisplayName, Level = 1});
                foreach (
                    FeatureViewModel feature in role.Features.Where(feature => feature.IsSelected))
                {
                    IntegratedRolesSection.Items.Add(new SummaryPageItem {DisplayName = feature.DisplayName, Level = 2});
                }
            }

            GenerateSummaryDocument();
        }

        /// <summary>
        /// Blocks appear in the order unintegrated roles, prerequisites, integrated roles. The
        /// prerequisites block is gated on Prerequisites.Count rather than
        /// AutoDeployablePrerequisites, so when outstanding prerequisites include none that
        /// auto-deploy, the block shows only its header and subtitle.
        /// </summary>
        private void GenerateSummaryDocument()
        {
            if (SummaryDocument == null) SummaryDocument = new FlowDocument();
            else SummaryDocument.Blocks.Clear();

            if (UnintegratedRoles.Count > 0)
                SummaryDocument.Blocks.Add(SummaryPageSectionToFlowDocumentFragment(UnintegratedRolesSection));

            if (Prerequisites.Count > 0)
                SummaryDocument.Blocks.Add(SummaryPageSectionToFlowDocumentFragment(PrerequisitesSection));

            if (IntegratedRoles.Count > 0)
                SummaryDocument.Blocks.Add(SummaryPageSectionToFlowDocumentFragment(IntegratedRolesSection));
        }

        /// <summary>
        /// Builds one paragraph: bold header, subtitle, then one line per item indented 8 spaces
        /// per Level (Level 1 gives 8, Level 2 gives 16). Every line ends with a LineBreak, and
        /// removing the last inline drops the trailing one; with no items this removes the break
        /// after the subtitle.
        /// </summary>
        private Block SummaryPageSectionToFlowDocumentFragment(SummaryPageSection section)
        {
            var paragraph = new Paragraph();

            paragraph.Inlines.Add(new Bold(new Run(section.HeaderText)));
            paragraph.Inlines.Add(new Run(section.SubtitleText));
            paragraph.Inlines.Add(new LineBreak());

            foreach (SummaryPageItem item in section.Items)
            {
                paragraph.Inlines.Add(new Run(new string(' ', 8 * item.Level) + item.DisplayName));
                paragraph.Inlines.Add(new LineBreak());
            }
            paragraph.Inlines.Remove(paragraph.Inlines.LastInline);
            return paragraph;
        }

        #endregion

        #region Commit handling

        /// <summary>
        /// Runs when the commit page is selected. AttemptedTotal uses the lists built for the
        /// summary page; for example, 2 auto-deployed prerequisites and 3 integrated roles give 5.
        /// The handlers are attached before the provider's BeginInstall is called, so events it
        /// raises early are still handled.
        /// </summary>
        private void BeginInstall()
        {
            ProgressMessage = CxmiResourceManager.GetString("Initializing");

            AttemptedCount = 0;
            AttemptedTotal = AutoDeployablePrerequisites.Count + IntegratedRoles.Count;

            IsInstalling = true;

            // Error finishes with failure through Dispatch; RebootRequested only records the flag,
            // which the Completed handler reads later.
            _installProvider.Error += (prov, args) => Dispatch(CompleteWithFailure);
            _installProvider.RebootRequested += (prov, args) => RebootRequested = true;
            // Completed clears IsInstalling and then picks the outcome. A requested reboot skips
            // validation; otherwise ValidateInstall decides between success and failure. Only the
            // final completion step is dispatched.
            _installProvider.Completed += (prov, e) =>
            {
                IsInstalling = false;

                if (RebootRequested)
                {
                    Dispatch(CompleteWithReboot);
                }
                else
                {
                    // Make sure every role/feature that was selected is now installed.
                    bool isError = ValidateInstall();
                    if (!isError)
                        Dispatch(CompleteSuccessfully);
                    else
                        Dispatch(CompleteWithFailure);
                }
            };

            _installProvider.BeginInstall(null);
        }

        /// <summary>
        /// Return true if any selected role feature is not installed.
        /// </summary>
        private bool ValidateInstall()
        {
            // Example: a selected role that is installed but has a selected feature not installed
            // gives true; all roles and their selected features installed gives false, as does an
            // empty SelectedRoles.
            return SelectedRoles
                .Where(roleVM => roleVM.IsInstalled == false ||
                    roleVM.SelectedFeatures.Where(featureVM => featureVM.IsInstalled == false).Count() > 0)
                .Count() > 0;
        }

        /// <summary>
        /// Contains is given a comparer on Item, so AttemptedCount rises at most once per item
        /// already in AttemptedItems, even when IsActive is reported repeatedly.
        /// </summary>
        private void AddAttemptedItem(InstallableItemViewModel item)
        {
            if (!AttemptedItems.Contains(item, (vm1, vm2) => vm1.Item == vm2.Item))
            {
                AttemptedItems.Add(item);
                AttemptedCount++;
                SetProgressCount(AttemptedCount, AttemptedTotal);
            }
        }

        /// <summary>
        /// Clamps the attempted number to the total; with 6 attempted and a total of 5, the message
        /// is formatted with 5 and 5.
        /// </summary>
        private void SetProgressCount(int numAttempted, int numTotal)
        {
            if (numAttempted > numTotal)
                numAttempted = numTotal;

            ProgressMessage = CxmiResourceManager.GetString("InstallingComponentsInSteps",
                numAttempted,
                numTotal);
        }

        private void CompleteWithFailure()
        {
            Finished = true;
            InstallSucceeded = false;
        }

        /// <summary>
        /// Finished is set before InstallSucceeded, so when the InstallSucceeded change calls
        /// UpdateWizard the commit page already sees Finished and shows its Finish button.
        /// </summary>
        private void CompleteSuccessfully()
        {
            Finished = true;
            InstallSucceeded = true;
        }

        /// <summary>
        /// Sets the same flags as success; RebootRequested, already set by the provider event, is
        /// what sets this outcome apart.
        /// </summary>
        private void CompleteWithReboot()
        {
            Finished = true;
            InstallSucceeded = true;
        }

        #endregion
        #endregion

        #region Properties

        public ResourceStringModel Strings
        {
            get { return Get<ResourceStringModel>(); }
            set { Set<ResourceStringModel>(value); }
        }

        /// <summary>
        /// Plain auto-property with no change notification; assigned in CreateWizard.
        /// </summary>
        public Wizard Wizard { get; set; }

        public bool InstallSucceeded
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsCancelled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool Finished
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool Exited
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool RebootRequested
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Reads and writes straight through to the install model; change notification comes from
        /// InstallModelPropertyChanged re-raising the model's Mode change.
        /// </summary>
        public InstallMode Mode
        {
            get { return _installModel.Mode; }
            set { _installModel.Mode = value; }
        }

        /// <summary>
        /// Falls back to the literal "Unknown" when the install model has no current edition, for
        /// example when CreateEditions found several editions and selected none.
        /// </summary>
        public string CurrentEditionName
        {
            get
            {
                if (_installModel.CurrentEdition != null)
                    return _installModel.CurrentEdition.Id;

                return "Unknown";
            }
        }

        public ObservableCollection<RoleGroupViewModel> RoleGroups
        {
            get { return Get<ObservableCollection<RoleGroupViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<RoleViewModel> SelectedRoles
        {
            get { return Get<ObservableCollection<RoleViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<PrerequisiteViewModel> Prerequisites
        {
            get { return Get<ObservableCollection<PrerequisiteViewModel>>(); }
            set { Set(value); }
        }

        public bool EulaAgreedTo
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Assigned in CreateCommands; the private setter raises no change notification.
        /// </summary>
        public ICommand RefreshCommand { get; private set; }

        public string PrerequisiteText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Set reports whether the value changed, and only then is NoOutstandingPrerequisites
        /// updated to the inverse.
        /// </summary>
        public bool OutstandingPrerequisites
        {
            get { return Get<bool>(); }
            set
            {
                if (Set(value))
                    NoOutstandingPrerequisites = !value;
            }
        }

        public bool NoOutstandingPrerequisites
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool HasAutoDeployPrerequisites
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool HasIntegratedRoles
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool HasUnintegratedRoles
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowUninstallRoleSummary
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }


        public ObservableCollection<PrerequisiteViewModel> AutoDeployablePrerequisites
        {
            get { return Get<ObservableCollection<PrerequisiteViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<RoleViewModel> IntegratedRoles
        {
            get { return Get<ObservableCollection<RoleViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<RoleViewModel> UnintegratedRoles
        {
            get { return Get<ObservableCollection<RoleViewModel>>(); }
            set { Set(value); }
        }

        public string SummaryPageInstructionTextDetail
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string InstallStatusText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Copied from the provider's status events through Dispatch; the value and total are kept
        /// separately, not as a percentage.
        /// </summary>
        public double InstallStatusValue
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double InstallStatusTotal
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public string ProgressMessage
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Items counted toward progress; cleared on a role reset and kept free of duplicate Items
        /// by AddAttemptedItem.
        /// </summary>
        public ObservableCollection<InstallableItemViewModel> AttemptedItems
        {
            get { return Get<ObservableCollection<InstallableItemViewModel>>(); }
            set { Set(value); }
        }

        public int AttemptedCount
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public int AttemptedTotal
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        /// <summary>
        /// True from BeginInstall until the provider's Completed event; while it is true, Cancel
        /// does nothing.
        /// </summary>
        public bool IsInstalling
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string FinishText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// As with OutstandingPrerequisites, a changed value updates a derived flag: HasFinishNote
        /// becomes true for any non-empty note.
        /// </summary>
        public string FinishNote
        {
            get { return Get<string>(); }
            set
            {
                if (Set(value))
                    HasFinishNote = !string.IsNullOrEmpty(value);
            }
        }

        public bool HasFinishNote
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        #endregion
    }
}
