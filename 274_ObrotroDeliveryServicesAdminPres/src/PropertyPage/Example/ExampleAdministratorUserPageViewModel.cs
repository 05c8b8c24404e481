using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Obrotro.Console.Common;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.Console.CommonControls.Services;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService;
using Obrotro.Console.CommonControls.Commands;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example view model for a page in a property page.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class ExampleAdministratorUserPageViewModel : WizardPageViewModelBase
    {
        private ADAccountModel user;
        private string userName;
        private string userAndGroupName;
        private string computerName;
        private string groupName;

        private IActiveDirectoryService ActiveDirectoryService
        {
            // A new resolve on every access, so whatever the container currently registers is what
            // the next lookup or picker call uses.
            get { return IoC.Resolve<IActiveDirectoryService>(); }
        }

        private IActiveDirectoryUIService ActiveDirectoryUIService
        {
            get { return IoC.Resolve<IActiveDirectoryUIService>(); }
        }

        /// <summary>
        /// Readonly and handed out directly by Users, so bindings keep one collection instance;
        /// selections replace its contents rather than the collection.
        /// </summary>
        private readonly ObservableCollection<ADAccountModel> users = new ObservableCollection<ADAccountModel>();

        /// <summary>
        /// Initializes a new instance of the ExampleAdministratorUserPageViewModel class.
        /// </summary>
        public ExampleAdministratorUserPageViewModel()
        {
            // Each command wraps one picker handler; nothing here disables them, so they can run
            // while validation is in progress.
            SelectUserCommand = new SimpleCommand(SelectUser);
            SelectUserAndGroupCommand = new SimpleCommand(SelectUserAndGroup);
            SelectComputerCommand = new SimpleCommand(SelectComputer);
            SelectGroupCommand = new SimpleCommand(SelectGroup);
            SelectUsersCommand = new SimpleCommand(SelectUsers);
        }

        #region  Overrides

        /// <summary>
        /// The name of the property page.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "Example Admin/User Page";
            }
        }

        /// <summary>
        /// The title to display for the page.
        /// </summary>
        public override string TitleText
        {
            get
            {
                return "Example Admin/User Page Title";
            }
        }

        /// <summary>
        /// The descriptive text to display for the page.
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return "Example Admin/User Page description.";
            }
        }

        /// <summary>
        /// Call when the page becomes active. Will load or reload data as required for the page.
        /// </summary>
        public override void OnShow()
        {
        }

        /// <summary>
        /// Determines if the IsValid property should be true or false. IsValid is used to
        /// determine if the pages and parent wizard can continue to the next step.
        ///
        /// Sets IsValid to true to indicate the page contains valid and can continue to the next page.
        /// Set IsValid to false to indicate User input required for the page to continue or
        /// that the data in the page is not valid.
        ///
        /// For example if a mandatory text box must contain a value and no value has been provided then
        /// IsValid should be set to false.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            // Starts valid with an empty reason so that a page with no names filled in passes
            // without any directory lookup.
            IsValid = true;
            InvalidReason = string.Empty;

            try
            {
                // Checks run in a fixed order and stop at the first failure, so InvalidReason
                // always names only the first field that failed.
                ValidateUser();

                if (IsValid)
                    ValidateUserAndGroup();

                if (IsValid)
                    ValidateGroup();

                if (IsValid)
                    ValidateComputer();
            }
            catch (Exception ex)
            {
                // Any exception from a lookup, including one from Single, blocks the page instead
                // of escaping to the dialog, and its message becomes the reason shown.
                IsValid = false;
                InvalidReason = string.Format("An error occurred while validating:\n{0}", ex.Message);
            }
        }

        private void ValidateUser()
        {
            // An empty name counts as valid; only a name that was actually entered is checked
            // against the directory.
            if (string.IsNullOrEmpty(UserName))
            {
                IsValid = true;
                return;
            }
            // A single name is sent, so exactly one result is expected; Single throws if the
            // service returns none or several, and the catch in UpdateIsValidFlags reports that.
            var lookupResult = ActiveDirectoryService.LookupUsers(new[] {UserName}).Values.Single();

            // A non-null Error on the result is what marks the name as unknown or unresolvable;
            // the result is otherwise ignored.
            if (lookupResult.Error != null)
            {
                IsValid = false;
                InvalidReason = string.Format("User validation error: {0}", lookupResult.Error);
            }
        }
        
        private void ValidateUserAndGroup()
        {
            if (string.IsNullOrEmpty(UserAndGroupName))
            {
                IsValid = true;
                return;
            }
            // Same one-name lookup as for users, but against users and groups together, so a group
            // name also passes here.
            var lookupResult = ActiveDirectoryService.LookupUsersAndGroups(new[] { UserAndGroupName }).Values.Single();
            if (lookupResult.Error != null)
            {
                IsValid = false;
                InvalidReason = string.Format("User/group validation error: {0}", lookupResult.Error);
            }
        }

        private void ValidateGroup()
        {
            if (string.IsNullOrEmpty(GroupName))
            {
                IsValid = true;
                return;
            }
            // Groups are checked with the combined user-and-group lookup, so a user name typed
            // into the group field would also pass.
            var lookupResult = ActiveDirectoryService.LookupUsersAndGroups(new[] { GroupName }).Values.Single();
            if (lookupResult.Error != null)
            {
                IsValid = false;
                InvalidReason = string.Format("Group validation error: {0}", lookupResult.Error);
            }
        }

        private void ValidateComputer()
        {
            if (string.IsNullOrEmpty(ComputerName))
            {
                IsValid = true;
                return;
            }
            // Computer names go through their own lookup, so a user or group name here fails
            // validation.
            var lookupResult = ActiveDirectoryService.LookupComputers(new[] { ComputerName }).Values.Single();
            if (lookupResult.Error != null)
            {
                IsValid = false;
                InvalidReason = string.Format("Computer validation error: {0}", lookupResult.Error);
            }
        }
        #endregion

        #region public properties for binding (also contains the commands)

        /// <summary>
        /// Gets the command to select a user.
        /// </summary>
        public ICommand SelectUserCommand { get; private set; }

        /// <summary>
        /// Gets the command to select a user or group.
        /// </summary>
        public ICommand SelectUserAndGroupCommand { get; private set; }

        /// <summary>
        /// Gets the command to select a computer.
        /// </summary>
        public ICommand SelectComputerCommand { get; private set; }

        /// <summary>
        /// Gets the command to select a group.
        /// </summary>
        public ICommand SelectGroupCommand { get; private set; }

        /// <summary>
        /// Gets the command to select 1 or more users.
        /// </summary>
        public ICommand SelectUsersCommand { get; private set; }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        public ADAccountModel User
        {
            get { return user; }
            set
            {
                user = value; 
                OnPropertyChanged("User");
            }
        }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value; 
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// The name of user or group
        /// </summary>
        public string UserAndGroupName
        {
            get { return userAndGroupName; }
            set
            {
                userAndGroupName = value; 
                OnPropertyChanged("UserAndGroupName");
            }
        }

        /// <summary>
        /// The computer name
        /// </summary>
        public string ComputerName
        {
            get { return computerName; }
            set
            {
                computerName = value; 
                OnPropertyChanged("ComputerName");
            }
        }

        /// <summary>
        /// The group name
        /// </summary>
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; OnPropertyChanged("GroupName"); }
        }

        /// <summary>
        /// The observable list of users.
        /// </summary>
        public ObservableCollection<ADAccountModel> Users
        {
            get { return users; }
        }

        #endregion

        #region Command handlers
        private void SelectUser()
        {
            // The picker is hosted on the console's modal parent window so it opens in front of
            // the property dialog.
            var parentWindow = ScopeNodeBase.ParentModalWindow;
            var host = new DefaultDialogHost(parentWindow);
            // false requests single selection, which is why Single is used below; more than one
            // returned account would throw.
            var selectedUsers = ActiveDirectoryUIService.ShowUserPicker(host, false);
            // A cancelled picker yields null or nothing, and the current values are left as they
            // were.
            if (selectedUsers == null || !selectedUsers.Any())
                return;

            var selectedUser = selectedUsers.Single();

            // In the ADAccountModel view models with no account populator SamName may be null. 
            // In the future this may be changed to not be null by populating SamName automatically 
            // where the ADAccountPopulator is not used.
            UserName = selectedUser.SamName ?? selectedUser.Sid;
            // Only this handler keeps the whole account model; the other pickers store just the
            // name.
            User = selectedUser;
        }

         private void SelectUserAndGroup()
         {
             var parentWindow = ScopeNodeBase.ParentModalWindow;
             var host = new DefaultDialogHost(parentWindow);
             // Single-selection picker; the result holds at most one user or group.
             var selectedUsersAndGroups = ActiveDirectoryUIService.ShowUserAndGroupPicker(host, false);
             if (selectedUsersAndGroups == null || !selectedUsersAndGroups.Any())
                 return;

             var selectedUserOrGroup = selectedUsersAndGroups.Single();

             // In the ADAccountModel view models with no account populator SamName may be null. 
             // In the future this may be changed to not be null by populating SamName automatically 
             // where the ADAccountPopulator is not used.
             UserAndGroupName = selectedUserOrGroup.SamName ?? selectedUserOrGroup.Sid;
         }

         private void SelectComputer()
         {
             var parentWindow = ScopeNodeBase.ParentModalWindow;
             var host = new DefaultDialogHost(parentWindow);
             // Single-selection computer picker.
             var selectedComputers = ActiveDirectoryUIService.ShowComputerPicker(host, false);
             if (selectedComputers == null || !selectedComputers.Any())
                 return;

             var selectedComputer = selectedComputers.Single();

             // In the ADAccountModel view models with no account populator SamName may be null. 
             // In the future this may be changed to not be null by populating SamName automatically 
             // where the ADAccountPopulator is not used.
             ComputerName = selectedComputer.SamName ?? selectedComputer.Sid;
         }

         private void SelectGroup()
         {
             var parentWindow = ScopeNodeBase.ParentModalWindow;
             var host = new DefaultDialogHost(parentWindow);
             // Single-selection group picker.
             var selectedGroups = ActiveDirectoryUIService.ShowGroupPicker(host, false);
             if (selectedGroups == null || !selectedGroups.Any())
                 return;

             var selectedGroup = selectedGroups.Single();

             // In the ADAccountModel view models with no account populator SamName may be null. 
             // In the future this may be changed to not be null by populating SamName automatically 
             // where the ADAccountPopulator is not used.
             GroupName = selectedGroup.SamName ?? selectedGroup.Sid;
         }

         private void SelectUsers()
         {
             var parentWindow = ScopeNodeBase.ParentModalWindow;
             var host = new DefaultDialogHost(parentWindow);
             // true allows several users to be picked, so every returned account is copied rather
             // than taking one.
             var selectedUsers = ActiveDirectoryUIService.ShowUserPicker(host, true);
             if (selectedUsers == null || !selectedUsers.Any())
                 return;

             // A new selection replaces the old list, but cancelling leaves the previous list
             // untouched because of the return above.
             Users.Clear();
             foreach (var user in selectedUsers)
             {
                 Users.Add(user);
             }
             // The collection already raises its own change events; this also notifies anything
             // bound to the Users property itself.
             OnPropertyChanged("Users");
         }

         #endregion
    }
}
