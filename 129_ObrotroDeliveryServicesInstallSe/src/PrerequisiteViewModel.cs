using Obrotro.Cxmi.Common;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.Cxmi.XenApp.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// View model for Prerequisite screen.
    /// </summary>
    public class PrerequisiteViewModel : InstallableItemViewModel
    {
        private string _dependentsList;

        private List<IPackage> _dependents = new List<IPackage>();
        private List<IPackage> _selectedDependents = new List<IPackage>();
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public PrerequisiteViewModel(IPrerequisite prerequisite, IInstallModel model)
            : base(prerequisite)
        {
            // Builds the list of packages that depend on this prerequisite; a role is watched only
            // when none of its features require the prerequisite, so it is not listed alongside
            // its features.
            foreach (var role in model.Roles)
            {
                bool watchedFeature = false;
                foreach (var feature in role.Features)
                {
                    if (feature.Requires.Contains(prerequisite))
                    {
                        WatchItem(feature);
                        watchedFeature = true;
                    }
                }

                if (role.Requires.Contains(prerequisite) && !watchedFeature)
                {
                    WatchItem(role);
                }
            }

            UpdateDependentsList();

            // Holds the enum name as text, e.g. "RequiresReboot", for use in the type link.
            PrerequisiteType = prerequisite.RequiredAction.ToString();
            SetPriority();
        }

        /// <summary>
        /// Sets the priority of the prerequisite.
        /// </summary>
        private void SetPriority()
        {
            // Any other RequiredAction leaves Priority at its default value.
            switch (((IPrerequisite)Item).RequiredAction)
            {
                case Obrotro.Cxmi.Common.PrerequisiteType.RequiresReboot:
                    Priority = PrerequisitePriority.High;
                    break;
                case Obrotro.Cxmi.Common.PrerequisiteType.RequiresRebootToInstall:
                    Priority = PrerequisitePriority.Medium;
                    break;
                case Obrotro.Cxmi.Common.PrerequisiteType.InstallOnly:
                    Priority = PrerequisitePriority.Low;
                    break;
            }
        }

        /// <summary>
        /// Watch for changes that affect the dependent criteria.
        /// </summary>
        private void WatchItem(IPackage item)
        {
            // Contains guards against a second handler and a duplicate list entry when the same
            // package is watched twice.
            if (!_dependents.Contains(item))
            {
                _dependents.Add(item);
                CheckItemState(item);
                item.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "IsEnabled")
                    {
                        var role = sender as IPackage;
                        if (role != null)
                        {
                            // Updates from the captured item, not from sender; sender is only
                            // checked for being an IPackage.
                            CheckItemState(item);
                            UpdateDependentsList();
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Gets or sets the list of selected dependents.
        /// </summary>
        public string DependentsList
        {
            get { return _dependentsList; }
            set
            {
                _dependentsList = value;
                SendPropertyChanged("DependentsList");
            }
        }

        /// <summary>
        /// Gets the prerequisite type to use in the type link.
        /// </summary>
        public string PrerequisiteType { get; private set; }

        /// <summary>
        /// Gets or sets the prerequisite priority.
        /// </summary>
        public PrerequisitePriority Priority { get; set; }

        /// <summary>
        /// Adds or removes the watched item based on selection state.
        /// </summary>
        private void CheckItemState(IPackage role)
        {
            // Keeps the selected list free of duplicates, so enabling the same package again does
            // not list it twice.
            if (role.IsEnabled && !_selectedDependents.Contains(role))
            {
                _selectedDependents.Add(role);
            }
            else if (!role.IsEnabled)
            {
                _selectedDependents.Remove(role);
            }
        }

        /// <summary>
        /// Update the display string
        /// </summary>
        private void UpdateDependentsList()
        {
            DependentsList = CxmiResourceManager.GetString("RequiredByDependents", DependentsToString());
        }

        /// <summary>
        /// Build a string of selected dependents to display in Message
        /// </summary>
        private string DependentsToString()
        {
            // Names appear in the order packages were enabled, e.g. "Role A, Role B"; with none
            // selected the joined text is empty.
            var roleList = _selectedDependents.Select(role => role.DisplayName).ToArray();
            return string.Join(", ", roleList);
        }
    }
}
