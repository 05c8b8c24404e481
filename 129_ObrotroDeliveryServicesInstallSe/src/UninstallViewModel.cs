/*
 * Builds the list of installed roles and features that can be uninstalled, and tracks which are
 * selected and which have begun uninstalling. The constructor resolves the engine, role provider
 * and main GuiModel from the container, creates the collections, then adds each installed, visible
 * role and its installed, visible features that the role does not require. Changes to a package's
 * IsSelected add it to or remove it from SelectedPackages. While a package is in SelectedPackages,
 * IsActive turning true records it in AttemptedPackages and refreshes the main model's progress
 * message with attempted and selected counts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class UninstallViewModel : DataModel
    {
        #region fields

        private IUnityContainer _container;
        private ICxmiEngine _engine;
        private IRoleProvider _roleProvider;
        private GuiModel _mainViewModel;

        #endregion fields

        #region constructors

        public UninstallViewModel(IUnityContainer container)
        {
            _container = container;
            // Registers this object so later resolutions of UninstallViewModel from the container
            // return it.
            _container.RegisterInstance<UninstallViewModel>(this);
            _engine = _container.Resolve<ICxmiEngine>();
            _roleProvider = _container.Resolve<IRoleProvider>();
            _mainViewModel = _container.Resolve<GuiModel>();

            // The collections must exist before EnumerateRoles adds packages and selection state
            // to them.
            InitializeCollections();
            EnumerateRoles();
        }

        #endregion constructors

        #region properties

        public ObservableCollection<UninstallPackageModel> Roles
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>("Roles"); }
            set { Set<ObservableCollection<UninstallPackageModel>>("Roles", value); }
        }

        public ObservableCollection<UninstallPackageModel> SelectedPackages
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>("SelectedPackages"); }
            set { Set<ObservableCollection<UninstallPackageModel>>("SelectedPackages", value); }
        }

        public ObservableCollection<UninstallPackageModel> AttemptedPackages
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>("AttemptedPackages"); }
            set { Set<ObservableCollection<UninstallPackageModel>>("AttemptedPackages", value); }
        }

        public bool HasSelectedPackages
        {
            get { return Get<bool>("HasSelectedPackages"); }
            set { Set<bool>("HasSelectedPackages", value); }
        }

        #endregion properties

        private void InitializeCollections()
        {
            Roles = new ObservableCollection<UninstallPackageModel>();
            SelectedPackages = new ObservableCollection<UninstallPackageModel>();
            // HasSelectedPackages is recomputed on every add or remove, so it stays true exactly
            // while the collection has items.
            SelectedPackages.CollectionChanged += (sender, e) => { HasSelectedPackages = SelectedPackages.Count > 0; };
            AttemptedPackages = new ObservableCollection<UninstallPackageModel>();
        }

        private void EnumerateRoles()
        {
            foreach (IRole role in _roleProvider.GetPackagesWhere(r => r is IRole))
            {
                if (role.InstallState == PackageState.Installed && IsVisible(role.Id))
                {
                    UninstallPackageModel roleModel = new UninstallPackageModel(role);
                    Roles.Add(roleModel);
                    // Seeds SelectedPackages from the model's starting IsSelected value before the
                    // handler below starts tracking later changes.
                    OnPackageIsSelected(roleModel);
                    roleModel.PropertyChanged += Package_IsSelectedChanged;

                    // Make sure that the feature is installed and is not required by the role
                    foreach (IFeature feature in role.Features)
                    {
                        // A feature is offered only if it is installed, not in the role's
                        // RequiredFeatures and visible, and it is shown as a child of its role.
                        if (feature.InstallState == PackageState.Installed && !role.RequiredFeatures.Contains(feature) && IsVisible(feature.Id))
                        {
                            UninstallPackageModel featureModel = new UninstallPackageModel(feature);
                            roleModel.AddChild(featureModel);
                            OnPackageIsSelected(featureModel);
                            featureModel.PropertyChanged += Package_IsSelectedChanged;
                        }
                    }
                }
            }
        }

        // A package may have a visibility expression stored in the PropertyStore that decides whether it is displayed
        // on the Uninstall page. If no expression is present, the package is shown.
        private bool IsVisible(string packageId)
        {
            string value = string.Empty;
            // For packageId "X" the key is "Packages.X.Uninstall.IsVisible".
            string key = string.Format(IsVisibleKey, packageId);

            // A missing key returns true without evaluating anything; a found key returns the
            // result of evaluating its stored condition string.
            return !_engine.PropertyStore.TryGetValue(key, out value) || Expression.EvaluateCondition(value);
        }

        private const string IsVisibleKey = "Packages.{0}.Uninstall.IsVisible";

        private void Package_IsSelectedChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model raises PropertyChanged for other properties too, and those are ignored
            // here.
            if (e.PropertyName != "IsSelected")
                return;

            UninstallPackageModel package = (UninstallPackageModel)sender;
            OnPackageIsSelected(package);
        }

        /// <summary>
        /// This handler is attached only while a package is in SelectedPackages, so only those
        /// packages can be recorded as attempted.
        /// </summary>
        private void Package_IsActiveChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsActive")
                return;

            UninstallPackageModel package = (UninstallPackageModel)sender;

            // The Contains check counts each package once even if IsActive toggles, and a package
            // that becomes inactive stays in AttemptedPackages.
            if (package.IsActive && !AttemptedPackages.Contains(package))
            {
                AttemptedPackages.Add(package);
                UpdateProgressMessage();
            }
        }

        /// <summary>
        /// A selected package not yet found anywhere in the SelectedPackages tree is added and
        /// starts reporting IsActive changes. Every other call removes it from the top level and
        /// detaches that handler, and both steps do nothing if it was absent.
        /// </summary>
        private void OnPackageIsSelected(UninstallPackageModel package)
        {
            if (package.IsSelected && !SelectedPackages.DeepContains(package))
            {
                SelectedPackages.Add(package);
                package.PropertyChanged += Package_IsActiveChanged;
            }
            else
            {
                SelectedPackages.Remove(package);
                package.PropertyChanged -= Package_IsActiveChanged;
            }
        }

        private void UpdateProgressMessage()
        {
            // With 2 packages attempted out of 5 selected, the resource string is formatted with 2
            // and 5.
            _mainViewModel.ProgressMessage = CxmiResourceManager.GetString("UninstallingComponentsInSteps", AttemptedPackages.Count, SelectedPackages.Count);
        }
    }

    internal static class PackageCollectionExtensions
    {
        /// <summary>
        /// Checks the top level first, then recurses depth-first into each item's Children,
        /// returning on the first match. An empty list returns false.
        /// </summary>
        public static bool DeepContains(this IList<UninstallPackageModel> list, UninstallPackageModel package)
        {
            if (list.Contains(package))
            {
                return true;
            }
            foreach (UninstallPackageModel item in list)
            {
                if (DeepContains(item.Children, package))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
