/*
 * Backs the add/edit app group dialog. InitializeDialog must run first, because it creates the
 * AppGroupInfo that almost every property reads or writes. For an edit it copies the page's
 * selected group; for an add it starts a blank keyword-based group with the first tile style. The
 * selected option and tile style are pushed into AppGroupInfo as they change, and Items exposes
 * its AppNames list, so the content commands change the group directly. The page's commands copy
 * AppGroupInfo back after the dialog returns OK.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    /// <summary>
    /// Componenet responsible for handling the add/edit App group dialog.
    /// </summary>
    public partial class AddEditAppGroupViewModel : DialogViewModelBase, IAddEditRemoveListViewModel<string>
    {
        private AppGroupOptionType selectedAppGroupOption;
        private TileStyle selectedTileStyle;
        private string contentLabelText;
        /// <summary>
        /// The three content commands are created on first read and reused after that, so bindings
        /// always get the same instance.
        /// </summary>
        private AddContentCommand addContentCommand;
        private EditContentCommand editContentCommand;
        private RemoveContentCommand removeContentCommand;
        private string selectedItem;
        /// <summary>
        /// Stays null until InitializeDialog assigns it, so the setters below that touch
        /// AppGroupInfo must not run before then.
        /// </summary>
        private AppGroupInfoViewModel appGroupInfo;
        
        /// <summary>
        /// Constructor for the add/edit app group dialog.
        /// </summary>
        public AddEditAppGroupViewModel()
            : base((ISimpleMessageBoxProvider)IoC.Resolve<IMessageBoxProvider>())
        {
            // construct the list of app group options (keywords, category, app names)
            this.AppGroupOptions = new List<AppGroupOptionType>();
            // Copies the entries of the shared, cached option list into a list owned by this
            // dialog.
            this.AppGroupOptions.AddRange(AppGroupOptionType.AppGroupOptions);

            // construct the list of tile styles
            this.TileStyles = new List<TileStyle>();
        }

        /// <summary>
        /// Set by InitializeDialog. It supplies the tile dictionary, the group being edited and the
        /// existing groups used by the duplicate-name check.
        /// </summary>
        private ManageAppGroupsPageViewModel ParentPageViewModel { get; set; }

        /// <summary>
        /// Gets the app group options.
        /// </summary>
        public List<AppGroupOptionType> AppGroupOptions { get; private set; }
        /// <summary>
        /// Gets or sets the selected app group option.
        /// </summary>
        public AppGroupOptionType SelectedAppGroupOption
        {
            get
            {
                return this.selectedAppGroupOption;
            }
            set
            {
                this.selectedAppGroupOption = value;
                ContentLabelText = this.selectedAppGroupOption.Caption;
                // BasedOn must be assigned before IsBasedOnAppNames is read, because that check
                // reads BasedOn. Assigning a different type also moves content: switching to app
                // names turns the keyword or category into the only list entry, and switching away
                // takes the first app name as the keyword or category.
                AppGroupInfo.BasedOn = this.selectedAppGroupOption;
                // While the group is based on app names, each change to the list raises a
                // KeywordOrCategory notification through OnContentChanged. For other types the
                // handler is detached.
                if (AppGroupInfo.IsBasedOnAppNames)
                {
                    AppGroupInfo.AppNames.CollectionChanged += OnContentChanged;
                }
                else
                {
                    AppGroupInfo.AppNames.CollectionChanged -= OnContentChanged;
                }
                
                this.InvokePropertyChanged("SelectedAppGroupOption");
            }
        }

        /// <summary>
        /// Gets the tile  styles.
        /// </summary>
        public List<TileStyle> TileStyles { get; private set; }
        /// <summary>
        /// Gets or sets the selected tile style.
        /// </summary>
        public TileStyle SelectedTileStyle
        {
            get
            {
                return this.selectedTileStyle;
            }
            set
            {
                // The value must not be null, because its TileId is copied into AppGroupInfo.
                this.selectedTileStyle = value;
                this.InvokePropertyChanged("SelectedTileStyle");
                AppGroupInfo.TileId = this.selectedTileStyle.TileId;
            }
        }

        /// <summary>
        /// Gets or sets the content label text.
        /// </summary>
        public string ContentLabelText
        {
            get
            {
                return this.contentLabelText;
            }
            private set
            {
                this.contentLabelText = value;
                this.InvokePropertyChanged("ContentLabelText");
            }
        }

        /// <summary>
        /// Gets or sets the keyword or category.
        /// </summary>
        public string KeywordOrCategory
        {
            // Passes through to AppGroupInfo but also raises the notification on this view model,
            // so bindings to the dialog see the change.
            get { return AppGroupInfo.KeywordOrCategory; }
            set
            {
                AppGroupInfo.KeywordOrCategory = value;
                InvokePropertyChanged("KeywordOrCategory");
            }
        }

        /// <summary>
        /// Gets or sets the info viewmodel of the appgroup.
        /// </summary>
        public AppGroupInfoViewModel AppGroupInfo
        {
            get
            {
                return this.appGroupInfo;
            }
            private set
            {
                this.appGroupInfo = value;
                InvokePropertyChanged("AppGroupInfo");
            }
        }

        /// <summary>
        /// Gets the addcontent command.
        /// </summary>
        public AddContentCommand AddContentCommand
        {
            get
            {
                return this.addContentCommand ?? (this.addContentCommand = new AddContentCommand(this));
            }
        }

        /// <summary>
        /// Gets the edit content command.
        /// </summary>
        public EditContentCommand EditContentCommand
        {
            get
            {
                return this.editContentCommand ?? (this.editContentCommand = new EditContentCommand(this));
            }
        }

        /// <summary>
        /// Gets the remove content command.
        /// </summary>
        public RemoveContentCommand RemoveContentCommand
        {
            get
            {
                return this.removeContentCommand ?? (this.removeContentCommand = new RemoveContentCommand(this));
            }
        }

        /// <summary>
        /// Must be called once before the dialog is shown. isEditDialog chooses between copying the
        /// page's selected group and starting a new one.
        /// </summary>
        internal void InitializeDialog(ManageAppGroupsPageViewModel parentPageViewModel, bool isEditDialog)
        {
            IsEditDialog = isEditDialog;
            WindowTitle = IsEditDialog ? Resources.AddEditAppGroupDialog_WindowTitle_Edit : Resources.AddEditAppGroupDialog_WindowTitle_Add;
            ParentPageViewModel = parentPageViewModel;
            // SetTileStyle returns without change for a null or empty dictionary and leaves the
            // previously loaded shared list. TileStyles[0] below needs at least one style in that
            // list.
            TileStyle.SetTileStyle(ParentPageViewModel.WebReceiverSiteSummary.AppGroupTiles);
            TileStyles.Clear();
            TileStyles.AddRange(TileStyle.TileStyles);

            if(IsEditDialog)
            {
                // The copy constructor builds a new object with its own AppNames collection, so
                // cancelling the dialog leaves the page's group untouched.
                AppGroupInfo = new AppGroupInfoViewModel(ParentPageViewModel.SelectedAppGroup);
            }
            else
            {
                // select keywords as default option & blank name, desc, appname, keyword/category
                AppGroupInfo = new AppGroupInfoViewModel()
                {
                    BasedOn = AppGroupOptionType.ForAppGroupOption(ContentType.Keyword),
                    Name = string.Empty, 
                    Description = string.Empty, 
                    TileId = TileStyles[0].TileId,
                };
            }

            // select the content type option
            SelectedAppGroupOption = AppGroupInfo.BasedOn;

            // ForTileId falls back to the first style when the stored id is empty or not in the
            // list, so an unknown id shows as the first tile.
            SelectedTileStyle = TileStyle.ForTileId(AppGroupInfo.TileId);
        }

        /// <summary>
        /// Subscribed only while the group is based on app names. It lets a binding on
        /// KeywordOrCategory refresh when the list changes.
        /// </summary>
        private void OnContentChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.InvokePropertyChanged("KeywordOrCategory");
        }

        /// <summary>
        /// Returns the position of the first item equal to SelectedItem, ignoring case, or -1 when
        /// nothing is selected or nothing matches. For example, Items ["Word", "Excel"] with
        /// SelectedItem "excel" gives 1.
        /// </summary>
        internal int GetIndexOfSelectedAppGroup()
        {
            int index = -1;

            if (!string.IsNullOrEmpty(SelectedItem))
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Equals(SelectedItem, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        public bool HasSelectedItem
        {
            get { return !string.IsNullOrEmpty(SelectedItem); }
        }

        /// <summary>
        /// Viewmodel property for list of appnames
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                InvokePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Viewmodel collection for appnames
        /// </summary>
        public System.Collections.ObjectModel.Collection<string> Items
        {
            get
            {
                // Returns the group's own AppNames collection and not a copy, so adding or
                // removing here changes AppGroupInfo directly.
                return AppGroupInfo.AppNames;
            }
        }

        /// <summary>
        /// Set only by InitializeDialog. ValidateInternal reads it to skip the duplicate-name check
        /// when editing.
        /// </summary>
        private bool IsEditDialog { get; set; }

        #region Override methods

        /// <summary>
        /// Starts from valid and clears the reason, then applies the checks in order. A failing
        /// later check replaces the reason set by an earlier one.
        /// </summary>
        protected override void ValidateInternal()
        {
            IsValid = true;
            InvalidReason = string.Empty;

            // A missing name ends validation at once, so its message is the one shown.
            if (string.IsNullOrEmpty(AppGroupInfo.Name))
            {
                IsValid = false;
                InvalidReason = Resources.AddEditAppGroupViewModel_ErroMsg_Name_Unspecified;
                return;
            }

            string keywordOrCategory = AppGroupInfo.KeywordOrCategory;
            switch (AppGroupInfo.BasedOn.Type)
            {
                case ContentType.AppName:
                    if (AppGroupInfo.AppNames.Count == 0)
                    {
                        IsValid = false;
                        InvalidReason = Resources.AddEditAppGroupViewModel_ErroMsg_AppNames_Unspecified;
                    }
                    break;
                case ContentType.Category:
                    if (string.IsNullOrEmpty(keywordOrCategory))
                    {
                        IsValid = false;
                        InvalidReason = Resources.AddEditAppGroupViewModel_ErroMsg_Category_Unspecified;
                    }
                    break;
                case ContentType.Keyword:
                    if (string.IsNullOrEmpty(keywordOrCategory))
                    {
                        IsValid = false;
                        InvalidReason = Resources.AddEditAppGroupViewModel_ErroMsg_Keyword_Unspecified;
                    }
                    break;
            }

            // Runs only for a new group. When editing, the group being edited is already in the
            // page's list and would match its own name.
            if (!IsEditDialog)
            {
                // Matching ignores case, so a new group named "Office" collides with an existing
                // "office".
                var appGroupInfoViewmodel = ParentPageViewModel.AppGroups.FirstOrDefault(
                                appGroup => appGroup.Name.Equals(
                                    AppGroupInfo.Name, 
                                    System.StringComparison.OrdinalIgnoreCase));

                if (appGroupInfoViewmodel != null)
                {
                    IsValid = false;
                    // This replaces any content error found above, and the message names the
                    // existing group and its option's display name.
                    InvalidReason = string.Format(Resources.AddEditAppGroupViewModel_ErroMsg_AppGroupDefinitionAlreadyExists, 
                        appGroupInfoViewmodel.Name, appGroupInfoViewmodel.BasedOn.DisplayName);
                }
            }
        }

        /// <summary>
        /// Nothing is written here. The add and edit app group commands copy AppGroupInfo into the
        /// page's list after the dialog returns OK.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }

        #endregion
    }
}
