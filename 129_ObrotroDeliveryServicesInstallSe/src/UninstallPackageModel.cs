/*
 * Wraps one package as a bindable item in an uninstall list, keeping the item's selection in step
 * with the package's own enabled flag in both directions. Package property changes are marshalled
 * onto the model's Dispatcher before they touch bound state. The item's status icon and text
 * follow the package's InstallState through the uninstall. A parent item collects its children's
 * selections in SelectedChildren, and selecting the parent locks its children by clearing their
 * IsEnabled.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.Tools.Resources.Images;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.Cxmi.XenApp.Interfaces;
using Obrotro.Cxmi.Common;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class UninstallPackageModel: DataModel
    {
        public UninstallPackageModel(IPackage data)
        {
            Data = data;
            DisplayText = data.DisplayName;
            Data.PropertyChanged += Data_PropertyChanged;

            // A role with no features cannot be unchecked here, so it is shown greyed out with a
            // note instead.
            if (! IsFullyIntegrated())
            {
                IsEnabled = false;
                Notes = CxmiResourceManager.GetString("PackageMustBeRemovedFromARP");
            }
            else
            {
                IsEnabled = true;
            }

            // Both collections must exist before IsSelected is set below, because OnIsSelected
            // iterates Children.
            Children = new ObservableCollection<UninstallPackageModel>();
            SelectedChildren = new ObservableCollection<UninstallPackageModel>();

            StatusIcon = ImageId.RemovableItemMissing;
            StatusText = CxmiResourceManager.GetString("PackageWillBeUninstalled", data.DisplayName);

            IsExpanded = true;
            // Setting this last can call OnIsSelected, which calls Enable or Disable on the
            // package and updates children, so everything it reads is initialised first.
            IsSelected = data.IsEnabled;
        }

        private bool IsFullyIntegrated()
        {
            var role = Data as IRole;
            return role == null || role.Features.Count() > 0;
        }

        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsEnabled":
                    // Invoke runs the update synchronously on the model's Dispatcher thread, so
                    // bound properties change on the thread that owns them.
                    Dispatcher.Invoke(() => IsSelected = Data.IsEnabled);
                    break;
                case "InstallState":
                    Dispatcher.Invoke(OnInstallStateChanged);
                    break;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Marking the item as started whenever it is activated covers both the Uninstalling
            // path and the guarded activation in the Unknown case.
            Started = true;
        }

        /// <summary>
        /// Installed means the package is still present and waiting for removal. Unknown is treated
        /// as a successful uninstall. InstallFailed is the failure state for removal as well.
        /// </summary>
        private void OnInstallStateChanged()
        {
            switch(Data.InstallState)
            {
                case PackageState.Installed:
                    StatusIcon = ImageId.RemovableItemMissing;
                    StatusText = CxmiResourceManager.GetString("PackageWillBeUninstalled", Data.DisplayName);
                    break;
                case PackageState.Uninstalling:
                    Activate();
                    StatusIcon = ImageId.RemovableItemUninstalling;
                    StatusText = CxmiResourceManager.GetString("PackageUninstalling", Data.DisplayName);
                    break;
                case PackageState.InstallFailed:
                    Deactivate();
                    StatusIcon = ImageId.RemovableItemUninstallFailed;
                    StatusText = CxmiResourceManager.GetString("PackageFailed", Data.DisplayName);
                    break;
                case PackageState.Unknown:
                    // A package can move straight to Unknown without passing Uninstalling;
                    // activating it first means it still shows as started before being
                    // deactivated.
                    if (!IsActive) { Activate(); }
                    Deactivate();
                    StatusIcon = ImageId.RemovableItemUninstallSuccess;
                    StatusText = CxmiResourceManager.GetString("PackageUninstalledSuccessfully", Data.DisplayName);
                    break;
            }
        }

        public IPackage Data
        {
            get { return Get<IPackage>(); }
            set { Set(value); }
        }

        public string DisplayText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Notes
        {
            get { return Get<string>(); }
            set { 
                if (Set(value))
                {
                    HasNotes = !string.IsNullOrEmpty(value);
                }
            }
        }

        public Boolean HasNotes
        {
            get { return Get<Boolean>(); }
            set { Set(value); }
        }

        public Boolean Started
        {
            get { return Get<Boolean>(); }
            set { Set(value); }
        }

        public ImageId StatusIcon
        {
            get { return Get<ImageId>(); }
            set { Set(value); }
        }

        public string StatusText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ObservableCollection<UninstallPackageModel> Children
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<UninstallPackageModel> SelectedChildren
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>(); }
            set { Set(value); }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { if (Set(value)) { OnIsSelected(value); } }
        }

        public bool IsEnabled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsExpanded
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public void AddChild(UninstallPackageModel child)
        {
            Children.Add(child);
            // Each child's selection is mirrored into SelectedChildren. The Contains check stops a
            // duplicate entry if IsSelected is raised twice while the child stays selected, and
            // any other IsSelected change removes the child.
            child.PropertyChanged += (sender, e) =>
                {
                    var changedChild = (UninstallPackageModel) sender;
                    if (e.PropertyName == "IsSelected")
                    {
                        if (changedChild.IsSelected && !SelectedChildren.Contains(changedChild))
                        {
                            SelectedChildren.Add(changedChild);
                        }
                        else
                        {
                            SelectedChildren.Remove(changedChild);
                        }
                    }
                };
        }

        /// <summary>
        /// Pushes the choice back to the package, then flips every child's IsEnabled to the
        /// opposite value. For example, selecting the parent disables all of its children, and
        /// deselecting it enables them again.
        /// </summary>
        protected virtual void OnIsSelected(bool selected)
        {
            if (selected)
            {
                Data.Enable();
            }
            else
            {
                Data.Disable();
            }

            foreach (var child in Children)
            {
                child.IsEnabled = !selected;
            }
        }
    }
}
