using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    /// <summary>
    /// ViewModel of the Manage App Groups page.
    /// </summary>
    public class ManageAppGroupsPageViewModel : WebReceiverPageViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManageAppGroupsPageViewModel"/> class.
        /// </summary>
        public ManageAppGroupsPageViewModel()
        {
            AppGroups = new ObservableCollection<AppGroupInfoViewModel>();
        }

        private AppGroupInfoViewModel selectedAppGroup;
        private string contents;

        /// <summary>
        /// Gets or sets the selected app group.
        /// </summary>
        public AppGroupInfoViewModel SelectedAppGroup
        {
            get { return selectedAppGroup; }
            set
            {
                selectedAppGroup = value;
                OnPropertyChanged("SelectedAppGroup");
            }
        }

        /// <summary>
        /// Gets or sets the contents.
        /// </summary>
        public string Contents
        {
            get { return contents; }
            set
            {
                contents = value;
                OnPropertyChanged("Contents");
            }
        }

        private AddAppGroupCommand addAppGroupCommand;
        private EditAppGroupCommand editAppGroupCommand;
        private RemoveAppGroupCommand removeAppGroupCommand;
        private MoveDownCommand moveDownCommand;
        private MoveUpCommand moveUpCommand;

        /// <summary>
        /// Gets the add app group command.
        /// </summary>
        public AddAppGroupCommand AddAppGroupCommand
        {
            get { return addAppGroupCommand ?? (addAppGroupCommand = new AddAppGroupCommand(this)); }
        }

        /// <summary>
        /// Gets the edit app group command.
        /// </summary>
        public EditAppGroupCommand EditAppGroupCommand
        {
            get { return editAppGroupCommand ?? (editAppGroupCommand = new EditAppGroupCommand(this)); }
        }

        /// <summary>
        /// Gets the move up command
        /// </summary>
        public MoveUpCommand MoveUpCommand
        {
            get
            {
                return moveUpCommand ?? (moveUpCommand = new MoveUpCommand(this));
            }
        }

        /// <summary>
        /// Gets the move down command
        /// </summary>
        public MoveDownCommand MoveDownCommand
        {
            get
            {
                return moveDownCommand ?? (moveDownCommand = new MoveDownCommand(this));
            }
        }

        /// <summary>
        /// Gets the remove app group command.
        /// </summary>
        public RemoveAppGroupCommand RemoveAppGroupCommand
        {
            get { return removeAppGroupCommand ?? (removeAppGroupCommand = new RemoveAppGroupCommand(this)); }
        }

        /// <summary>
        /// Gets the collection of app groups.
        /// </summary>
        public ObservableCollection<AppGroupInfoViewModel> AppGroups { get; private set; }

        #region Overriden methods

        public override string DisplayName
        {
            get { return Properties.Resources.ManageAppGroupsPage_Display_Text; }
        }

        public override string TitleText
        {
            get { return Properties.Resources.ManageAppGroupsPage_Title_Text; }
        }

        public override string DescriptionText
        {
            get { return Properties.Resources.ManageAppGroupsPage_Description_Text; }
        }

        /// <summary>
        /// The page itself is always valid; each group is checked in its dialog when it is added or
        /// edited.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            IsValid = true;
        }

        /// <summary>
        /// Saves the changes onto the app group config file.
        /// </summary>
        public override void SaveChanges()
        {
            // The site summary is cleared first and refilled only after SetBundles succeeds. With
            // no groups, the bundles are cleared instead of writing an empty set. If a call
            // throws, the summary is left empty.
            IWebReceiversBL webReceiversBL = IoC.Resolve<IWebReceiversBL>();
            // Construct a new app group info to save back to the file
            AppGroupsInfo appGroupsInfo = ConvertViewModelToAppGroupsInfo();

            // Clear the app groups in the model before updating the file
            WebReceiverSiteSummary.AppGroupsInfo.AppGroups.Clear();
            if (appGroupsInfo.AppGroups.Count == 0)
            {
                webReceiversBL.ClearBundles(((SiteSummaryBase)WebReceiverSiteSummary).IISSiteDetails);
            }
            else
            {
                webReceiversBL.SetBundles(((SiteSummaryBase)WebReceiverSiteSummary).IISSiteDetails, appGroupsInfo);
                WebReceiverSiteSummary.AppGroupsInfo.AppGroups.AddRange(appGroupsInfo.AppGroups);
            }
        }

        #endregion

        /// <summary>
        /// Invoked when the model is set with web receiver details.
        /// </summary>
        protected override void OnSetWebReceiver()
        {
            // create viewmodel for each app group in the default file.
            AppGroups.AddRange(WebReceiverSiteSummary.AppGroupsInfo.AppGroups.Select(appGroup => new AppGroupInfoViewModel(appGroup)));
        }

        /// <summary>
        /// Finds the selected group by case-insensitive name rather than by reference, so a
        /// replaced copy still matches; returns -1 if there is no selection or no match.
        /// </summary>
        internal int GetIndexOfSelectedAppGroup()
        {
            int index = -1;

            if (SelectedAppGroup != null)
            {
                for (int i = 0; i < AppGroups.Count; i++)
                {
                    if (AppGroups[i].Name.Equals(SelectedAppGroup.Name, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Converts the viewmodel into an appgroup application info structure.
        /// </summary>
        private AppGroupsInfo ConvertViewModelToAppGroupsInfo()
        {
            var appGroupsInfo = new AppGroupsInfo();
            appGroupsInfo.AppGroups.AddRange(AppGroups.Select(appGroupInfoViewModel => 
                appGroupInfoViewModel.GetAppGroup()));

            return appGroupsInfo;
        }
    }
}
