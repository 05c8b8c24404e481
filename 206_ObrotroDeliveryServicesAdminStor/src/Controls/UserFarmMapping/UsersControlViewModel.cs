using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    /// <summary>
    /// ViewModel for controling user aspects of a user farm mapping.
    /// </summary>
    public class UsersControlViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Display name and stored value for the everyone group. The two differ only in case.
        /// </summary>
        public const string EveryoneGroupName = "Everyone";
        public const string EveryoneGroupValue = "everyone";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mapping">The current user farm mapping that is being edited.</param>
        /// <param name="hasEveryoneMapping">If the store has an everyone mapping.</param>
        /// <param name="messageBoxProvider">The ISimpleMessageBoxProvider which will be used to display messages.</param>
        public UsersControlViewModel(UserFarmMappingViewModel mapping, bool hasEveryoneMapping, ISimpleMessageBoxProvider messageBoxProvider)
        {
            if (mapping == null)
                throw new ArgumentNullException("mapping");

            // Members is whatever GroupMembers returns. No copy is made here, so Clear and
            // AddGroup below act on that dictionary.
            Members = mapping.GroupMembers;

            // Display list of group names, filled from the dictionary keys. It must be kept in
            // step with Members by hand, as AddGroup does.
            GroupMembers = new ObservableCollection<string>(Members.Keys);
            // The handler is attached after the initial fill, so it does not run for it.
            // IsMultiGroup is therefore set once more just below.
            GroupMembers.CollectionChanged += (sender, args) =>
                                                  {
                                                      var groups = sender as ObservableCollection<string>;
                                                      IsMultiGroup = groups != null && groups.Count > 1;
                                                      // Ensure that the validation on user count passes.
                                                      Validate();
                                                  };

            IsMultiGroup = GroupMembers.Count > 1;

            AddUserCommands = new List<AddGroupMemberCommandBase>();

            // Picking groups from the directory is offered only on a domain-joined host. Manual
            // entry is always offered.
            if (AdminConsoleSnapIn.IsDomainJoinedHost)
                AddUserCommands.Add(new AddGroupFromADCommand(this));

            // add the add user manually data member for non-domain joined users.
            AddUserCommands.Add(new AddGroupManuallyCommand(this));

            MessageBoxProvider = messageBoxProvider;

            HasEveryoneMapping = hasEveryoneMapping;

            // Ensure that when showing the control everyone is not shown if this mapping is the everyone mapping.
            if (mapping.IsEveryoneMapping)
                HasEveryoneMapping = false;

            // More than one group, or another mapping in the store already being for everyone,
            // forces specific groups. Otherwise everyone is chosen only with no groups or for the
            // everyone mapping. For example, one group with no everyone mapping elsewhere gives
            // SpecificGroups.
            if (Members.Count > 1)
            {
                SelectedUserMappingType = UserMappingType.SpecificGroups;
            }
            else if (HasEveryoneMapping)
            {
                SelectedUserMappingType = UserMappingType.SpecificGroups;
            }
            else
            {
                SelectedUserMappingType = Members.Count == 0 || mapping.IsEveryoneMapping ? UserMappingType.IsForEveryone : UserMappingType.SpecificGroups;
                // The selection setter updates IsForEveryone only on a change, and the field
                // starts at the enum default, so the flag is set directly here too.
                IsForEveryone = SelectedUserMappingType == UserMappingType.IsForEveryone;
            }

            // An everyone mapping keeps no groups. Both the dictionary and the display list are
            // emptied, and the second Clear revalidates through the handler.
            if (IsForEveryone)
            {
                Members.Clear();
                GroupMembers.Clear();
            }

            Validate();
        }

        /// <summary>
        /// Whether this store has an everyone mapping.
        /// </summary>
        public bool HasEveryoneMapping { get; private set; }

        public ISimpleMessageBoxProvider MessageBoxProvider { get; private set; }

        /// <summary>
        /// The commands around adding groups.
        /// </summary>
        public List<AddGroupMemberCommandBase> AddUserCommands { get; private set; }

        /// <summary>
        /// The members of the specified group.
        /// </summary>
        public Dictionary<string, string> Members { get; private set; }

        /// <summary>
        /// Display info for the group members.
        /// </summary>
        public ObservableCollection<string> GroupMembers { get; private set; }

        /// <summary>
        /// The type of user config that should be used.
        /// </summary>
        public UserMappingType SelectedUserMappingType
        {
            get { return selectedUserMappingType; }
            set 
            {
                if (selectedUserMappingType != value)
                {
                    selectedUserMappingType = value;

                    IsForEveryone = selectedUserMappingType == UserMappingType.IsForEveryone;

                    OnPropertyChanged("SelectedUserMappingType");
                }
            }
        }

        /// <summary>
        /// Whether there is more than one group assigned.
        /// </summary>
        public bool IsMultiGroup
        {
            get { return isMultiGroup; }
            set
            {
                if (isMultiGroup != value)
                {
                    isMultiGroup = value;

                    OnPropertyChanged("IsMultiGroup");
                }
            }
        }

        /// <summary>
        /// Indicates whether this configuration is for everyone.
        /// </summary>
        public bool IsForEveryone
        {
            get { return isForEveryone; }
            set
            {
                if (value != isForEveryone)
                {
                    // Assigns and tests in one step. Switching to everyone drops the selected
                    // group.
                    if (isForEveryone = value)
                        SelectedGroupMember = null;

                    // Validity depends on this flag, since everyone needs no groups.
                    Validate();

                    OnPropertyChanged("IsForEveryone");
                }
            }
        }

        public string SelectedGroupMember
        {
            get { return selectedGroupMember; }
            set 
            {
                if (value != selectedGroupMember)
                {
                    selectedGroupMember = value;
                    OnPropertyChanged("SelectedGroupMember");
                }
            }
        }

        /// <summary>
        /// A repeated name replaces its stored SID in Members but is appended again to
        /// GroupMembers.
        /// </summary>
        public void AddGroup(string groupName, string groupSid)
        {
            Members[groupName] = groupSid;
            GroupMembers.Add(groupName);

            // Selects the entry just added, which is the last one in the list.
            SelectedGroupMember = GroupMembers[GroupMembers.Count - 1];
        }

        #region Private/Protected/Internal Fields
        private string selectedGroupMember;
        private ICommand removeUserCommand;
        private ICommand viewUserCommand;
        private bool isForEveryone;
        private bool isMultiGroup;
        private UserMappingType selectedUserMappingType;

        #endregion

        #region Commands
        public ICommand RemoveUserCommand
        {
            get { return removeUserCommand ?? (removeUserCommand = new RemoveGroupMemberCommand(this)); }
        }

        public ICommand ViewUserCommand
        {
            get { return viewUserCommand ?? (viewUserCommand = new ViewGroupMemberCommand(this)); }
        }
        #endregion

        public void Validate()
        {
            // Valid when the mapping is for everyone or at least one group is held. The reason
            // text is cleared when valid.
            if (!IsForEveryone && Members.Count == 0)
            {
                IsValid = false;
                InvalidReason = Resources.UsersControl_SpecifyAUserGroup;
            }
            else
            {
                IsValid = true;
                InvalidReason = string.Empty;
            }
        }
    }
}
