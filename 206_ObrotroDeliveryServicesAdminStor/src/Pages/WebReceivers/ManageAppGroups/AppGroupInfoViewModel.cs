using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    /// <summary>
    /// Class representing the appgroup.
    /// </summary>
    public class AppGroupInfoViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppGroupInfoViewModel"/> class.
        /// </summary>
        public AppGroupInfoViewModel()
        {
            // AppNames is never null, so BasedOn and GetAppGroup can use it without checks.
            AppNames = new ObservableCollection<string>();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AppGroupInfoViewModel"/> class.
        /// </summary>
        /// <param name="otherAppGroup">Takes in the appgroup model to create the appgroup viewmodel.</param>
        public AppGroupInfoViewModel(AppGroup otherAppGroup)
        {
            // The stored ContentType string has to match a ContentType member name; Enum.Parse
            // throws on any other text.
            this.basedOn = AppGroupOptionType.ForAppGroupOption((ContentType)System.Enum.Parse(typeof(ContentType), otherAppGroup.ContentType));
            Name = otherAppGroup.Title;
            Description = otherAppGroup.Description;
            TileId = otherAppGroup.TileId;

            // Contents[0] doubles as the keyword or category, so both representations are filled
            // and BasedOn can switch without losing data.
            if (otherAppGroup.Contents != null && otherAppGroup.Contents.Count > 0)
            {
                AppNames = new ObservableCollection<string>(otherAppGroup.Contents);
                KeywordOrCategory = otherAppGroup.Contents[0];
            }
            else
            {
                AppNames = new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppGroupInfoViewModel"/> class.
        /// </summary>
        /// <param name="otherAppGroup">The other app group.</param>
        public AppGroupInfoViewModel(AppGroupInfoViewModel otherAppGroup)
        {
            // The backing field is assigned directly, because the BasedOn setter would clear
            // AppNames and KeywordOrCategory before they are copied.
            basedOn = otherAppGroup.BasedOn;
            AppNames = new ObservableCollection<string>(otherAppGroup.AppNames);
            KeywordOrCategory = otherAppGroup.KeywordOrCategory;
            Description = otherAppGroup.Description;
            Name = otherAppGroup.Name;
            TileId = otherAppGroup.TileId;
        }

        private string name;
        private string description;
        private AppGroupOptionType basedOn;
        private string tileId;
        private string keywordOrCategory;
        
        /// <summary>
        /// Gets or sets the name of the appgroup.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the description of the appgroup.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the basedon, which defines whether the appgroup should contain app names or keywords/category.
        /// </summary>
        public AppGroupOptionType BasedOn
        {
            get 
            {
                return this.basedOn;
            }
            // Only a real change of type moves content. Switching to app names resets the list to
            // the current keyword or category, if any. Switching away from app names takes the
            // first name as the keyword; switching between keyword and category keeps the text.
            set
            {
                var previousAppGroupType = basedOn;
                if (!Equals(basedOn, value))
                {
                    basedOn = value;
                    if (IsBasedOnAppNames)
                    {
                        AppNames.Clear();
                        if (!string.IsNullOrEmpty(KeywordOrCategory))
                        {
                            AppNames.Add(KeywordOrCategory);
                        }
                    }
                    else if (previousAppGroupType != null && previousAppGroupType.Type == ContentType.AppName)
                    {
                        KeywordOrCategory = AppNames.Count > 0 ? AppNames[0] : string.Empty;
                    }
                    
                    OnPropertyChanged("IsBasedOnAppNames");
                    OnPropertyChanged("BasedOn");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the content type is AppName or not, bool value.
        /// </summary>
        public bool IsBasedOnAppNames
        {
            get
            {
                return BasedOn.Type == ContentType.AppName;
            }
        }
        
        /// <summary>
        /// Gets or sets the tile id.
        /// </summary>
        public string TileId
        {
            get
            {
                return this.tileId;
            }
            set
            {
                this.tileId = value;
                OnPropertyChanged("TileId");
            }
        }

        /// <summary>
        /// Gets the collection of app names.
        /// </summary>
        public ObservableCollection<string> AppNames { get; private set; }

        /// <summary>
        /// Gets the app group content which contains app names.
        /// </summary>
        public string AppGroupContent
        {
            // Gives the display text. For names ["A", "B"] this yields "A, B".
            get
            {
                return IsBasedOnAppNames ? string.Join(", ", AppNames.ToArray()) : KeywordOrCategory;
            }
        }

        /// <summary>
        /// Gets or sets the keyword or category for the appgroup.
        /// </summary>
        public string KeywordOrCategory
        {
            get { return keywordOrCategory; }
            set
            {
                keywordOrCategory = value;
                OnPropertyChanged("KeywordOrCategory");
            }
        }

        /// <summary>
        /// Builds the stored model. Keyword and category groups always get exactly one content
        /// entry, which may be null or empty.
        /// </summary>
        public AppGroup GetAppGroup()
        {
            var appGroup = new AppGroup
            {
                ContentType = BasedOn.Type.ToString(),
                Description = Description,
                Title = Name,
                TileId = TileId,
            };

            if (IsBasedOnAppNames)
            {
                appGroup.Contents.AddRange(AppNames);
            }
            else
            {
                appGroup.Contents.Add(KeywordOrCategory);
            }
            return appGroup;
        }
    }
}
