using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.ServerSetup.UserInterface;
using Obrotro.DeliveryServices.Install.Tools.Resources.Images;
using Xunit;

namespace Install.Tests.ServerSetupUserInterface
{
    /// <summary>
    /// The server setup screens' view-models, driven by engine packages as the setup engine hands
    /// them in. (The paths that marshal through the WPF dispatcher, and GuiModel with its WPF
    /// documents, don't run under Mono.)
    /// </summary>
    public class ServerSetupUserInterfaceTests
    {
        [Fact]
        public void ItemFollowsTheEnginesInstallState()
        {
            var feature = new Pkg("F1");
            var item = new FeatureViewModel(feature, new Model());

            Assert.Equal(ImageId.InstallableItemMissing, item.StatusIcon);
            Assert.Equal("F1 will be installed", item.StatusText);
            Assert.True(item.IsModifiable);

            feature.Change("InstallState", PackageState.Installing);
            Assert.True(item.Started);
            Assert.True(item.IsActive);
            Assert.Equal("Installing F1", item.StatusText);

            feature.Change("InstallState", PackageState.Installed);
            Assert.False(item.IsActive);
            Assert.True(item.IsInstalled && item.IsSelected && item.Finished);
            Assert.Equal(ImageId.InstallableItemInstallSuccess, item.StatusIcon);
            Assert.False(item.IsModifiable);
            Assert.True(feature.IsEnabled);
        }

        [Fact]
        public void FailedInstallIsShownAsFailed()
        {
            var feature = new Pkg("F1");
            var item = new FeatureViewModel(feature, new Model());

            feature.Change("InstallState", PackageState.InstallFailed);

            Assert.True(item.Failed && item.Finished);
            Assert.Equal(ImageId.InstallableItemInstallFailed, item.StatusIcon);
            Assert.Equal("F1 failed", item.StatusText);
        }

        [Fact]
        public void SelectionIsHandedToThePackageAndRevertedWhenRefused()
        {
            var feature = new Pkg("F1");
            var item = new FeatureViewModel(feature, new Model());

            item.IsSelected = true;
            Assert.True(feature.IsEnabled);

            feature.Refuse = true;
            item.IsSelected = false;
            Assert.True(item.IsSelected);
            Assert.True(feature.IsEnabled);
        }

        [Fact]
        public void NewerVersionIsSelectedLockedAndNoted()
        {
            var feature = new Pkg("F1") { InstallState = PackageState.NewerVersionInstalled, Notes = "Keep" };
            var item = new FeatureViewModel(feature, new Model());

            Assert.True(item.IsSelected);
            Assert.False(feature.IsEnabled);
            Assert.False(item.IsModifiable);
            Assert.Equal("Keep" + Environment.NewLine + "A newer version is already installed.", item.Notes);
            Assert.True(item.NotesVisible);
        }

        [Fact]
        public void ExcludedPackageIsLocked()
        {
            var feature = new Pkg("F1");
            var item = new FeatureViewModel(feature, new Model());

            feature.Change("IsExcluded", true);

            Assert.False(item.IsModifiable);
        }

        [Fact]
        public void RoleGroupsItsFeaturesAndTracksTheSelectedOnes()
        {
            var required = new Pkg("Req");
            var byDefault = new Pkg("Def") { IsEnabled = true };
            var optional = new Pkg("Opt");
            var role = new Pkg("Role") { RequiredFeatures = { required }, DefaultFeatures = { byDefault }, OptionalFeatures = { optional } };

            var roleVM = new RoleViewModel(role, new Model());

            Assert.Equal(new[] { "Req", "Def", "Opt" }, roleVM.Features.Select(f => f.DisplayName));
            Assert.Equal(new[] { "Default components (2)", "Optional components" }, roleVM.FeatureGroups.Select(g => g.DisplayName));
            Assert.Equal(new[] { "Req", "Def" }, roleVM.FeatureGroups[0].Features.Select(f => f.DisplayName));
            Assert.True(roleVM.Features[0].IsRequired);
            Assert.Equal(new[] { "Def" }, roleVM.SelectedFeatures.Select(f => f.DisplayName));

            roleVM.Features[2].IsSelected = true;
            roleVM.Features[1].IsSelected = false;
            Assert.Equal(new[] { "Opt" }, roleVM.SelectedFeatures.Select(f => f.DisplayName));
            Assert.True(roleVM.IsModifiable);
        }

        [Fact]
        public void InformationalRoleCannotBeChosen()
        {
            var role = new Pkg("Role") { IsInformational = true };

            Assert.False(new RoleViewModel(role, new Model()).IsModifiable);
        }

        [Fact]
        public void PrerequisiteListsTheSelectedPackagesThatNeedIt()
        {
            var prereq = new Pkg("Net") { RequiredAction = PrerequisiteType.RequiresRebootToInstall };
            var f1 = new Pkg("F1") { Requires = { prereq } };
            var f2 = new Pkg("F2") { Requires = { prereq } };
            var roleWithFeatures = new Pkg("R1") { Requires = { prereq }, DefaultFeatures = { f1, f2 } };
            var roleAlone = new Pkg("R2") { Requires = { prereq } };
            var model = new Model { Roles = { roleWithFeatures, roleAlone } };

            var vm = new PrerequisiteViewModel(prereq, model);
            Assert.Equal("Required by: ", vm.DependentsList);
            Assert.Equal(PrerequisitePriority.Medium, vm.Priority);
            Assert.Equal("RequiresRebootToInstall", vm.PrerequisiteType);

            f2.Change("IsEnabled", true);
            roleWithFeatures.Change("IsEnabled", true);
            roleAlone.Change("IsEnabled", true);
            f1.Change("IsEnabled", true);
            Assert.Equal("Required by: F2, R2, F1", vm.DependentsList);

            f2.Change("IsEnabled", false);
            Assert.Equal("Required by: R2, F1", vm.DependentsList);
        }

        [Fact]
        public void RoleWithoutFeaturesCannotBeRemovedHere()
        {
            var model = new UninstallPackageModel(new Pkg("Role"));

            Assert.False(model.IsEnabled);
            Assert.True(model.HasNotes);
            Assert.Equal("Remove this role from Programs and Features.", model.Notes);
            Assert.Equal("Role will be removed", model.StatusText);
        }

        [Fact]
        public void SelectingAParentForRemovalCoversItsChildren()
        {
            var feature = new Pkg("F1");
            var role = new Pkg("Role") { IsEnabled = true, DefaultFeatures = { feature } };
            var parent = new UninstallPackageModel(role);
            var child = new UninstallPackageModel(feature);
            parent.AddChild(child);

            child.IsSelected = true;
            Assert.Equal(new[] { child }, parent.SelectedChildren);
            child.IsSelected = false;
            Assert.Empty(parent.SelectedChildren);

            Assert.True(parent.IsSelected && parent.IsEnabled);
            parent.IsSelected = false;
            Assert.False(role.IsEnabled);
            Assert.True(child.IsEnabled);
            parent.IsSelected = true;
            Assert.True(role.IsEnabled);
            Assert.False(child.IsEnabled);
        }

        /// <summary>An engine package, role, feature or prerequisite; Change raises as the engine does.</summary>
        private class Pkg : IRole, IFeature, IPrerequisite
        {
            public Pkg(string name)
            {
                Id = DisplayName = name;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string Id { get; }
            public string DisplayName { get; }
            public string HelpText { get; set; }
            public string Notes { get; set; }
            public PackageState InstallState { get; set; }
            public bool IsEnabled { get; set; }
            public bool IsExcluded { get; set; }
            public bool IsInformational { get; set; }
            public bool Refuse { get; set; }
            public PrerequisiteType RequiredAction { get; set; }
            public List<IPackage> Requires { get; } = new List<IPackage>();
            public List<IFeature> RequiredFeatures { get; } = new List<IFeature>();
            public List<IFeature> DefaultFeatures { get; } = new List<IFeature>();
            public List<IFeature> OptionalFeatures { get; } = new List<IFeature>();

            IEnumerable<IPackage> IPackage.Requires => Requires;
            IEnumerable<IFeature> IRole.RequiredFeatures => RequiredFeatures;
            IEnumerable<IFeature> IRole.DefaultFeatures => DefaultFeatures;
            IEnumerable<IFeature> IRole.OptionalFeatures => OptionalFeatures;
            IEnumerable<IFeature> IRole.Features => RequiredFeatures.Concat(DefaultFeatures).Concat(OptionalFeatures);
            IEnumerable<IPrerequisite> IRole.Prerequisites => Requires.OfType<IPrerequisite>();

            public bool Enable()
            {
                IsEnabled |= !Refuse;
                return !Refuse;
            }

            public bool Disable()
            {
                IsEnabled &= Refuse;
                return !Refuse;
            }

            public void Change(string property, object value)
            {
                GetType().GetProperty(property).SetValue(this, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }

        private class Model : IInstallModel
        {
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

            public List<IRole> Roles { get; } = new List<IRole>();
            IEnumerable<IRole> IInstallModel.Roles => Roles;
            public InstallMode Mode { get; set; }
            public ObservableCollection<IRoleGroup> RoleGroups { get; } = new ObservableCollection<IRoleGroup>();
            public IList<IEdition> Editions { get; } = new List<IEdition>();
            public IEdition CurrentEdition => null;
            public void SelectEdition(IEdition edition) { }
            public void Refresh() { }
            public void Cancel() { }
        }
    }
}
