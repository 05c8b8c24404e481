/*
 * Builds the view model for one role: its missing prerequisites, its features grouped for display,
 * and the set of selected features. Selecting a feature merges that feature's missing
 * prerequisites into the role's list, matched by Item so each package appears once. It also
 * subscribes to the feature's list, so later additions and removals flow through; deselecting
 * undoes both. The role's MissingPrerequisites therefore combines its own prerequisites with those
 * of every selected feature.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
	public class RoleViewModel : InstallableItemViewModel
	{
		private IInstallModel _model;


		/// <summary>
		/// OnFeatureSelected adds to MissingPrerequisites, so that collection is created before any
		/// feature selection callback is registered.
		/// </summary>
		public RoleViewModel(IRole role, IInstallModel model)
			: base(role)
		{
			_model = model;
			AddPrerequisites(role);
			AddFeatures(role);

			IsExpanded = true;
			IsFullyIntegrated = true;

			if (role.IsInformational)
				IsModifiable = false;
		}


		private void AddPrerequisites(IRole role)
		{
			// initialize the collection to avoid extra events
			this.MissingPrerequisites = new ObservableCollection<PrerequisiteViewModel>();

			// Same callback pattern as FeatureViewModel, applied to the role's own prerequisites.
			foreach (IPrerequisite p in role.Prerequisites)
			{
				p.WhenNotInstalled(pkg => this.MissingPrerequisites.Add(new PrerequisiteViewModel((IPrerequisite)pkg, _model)));
				p.WhenInstalled(
					old => this.MissingPrerequisites.RemoveWhere(
						vm => vm.Item == old));
			}
		}

		private void AddFeatures(IRole role)
		{
			// Each feature gets exactly one view model, so Features and FeatureGroups refer to the
			// same instances.
			List<FeatureViewModel> requiredFeatures = role.RequiredFeatures.Select(
				feature => new FeatureViewModel(feature, _model)).ToList();
			List<FeatureViewModel> defaultFeatures = role.DefaultFeatures.Select(
				feature => new FeatureViewModel(feature, _model)).ToList();
			List<FeatureViewModel> optionalFeatures = role.OptionalFeatures.Select(
				feature => new FeatureViewModel(feature, _model)).ToList();

			// Features lists required features first, then default, then optional.
			var totalFeatures = requiredFeatures.Select(x => x);
			totalFeatures = totalFeatures.Concat(defaultFeatures);
			totalFeatures = totalFeatures.Concat(optionalFeatures);

			this.Features = new ObservableCollection<FeatureViewModel>(totalFeatures);

			this.FeatureGroups = new ObservableCollection<FeatureGroupViewModel>();

			this.SelectedFeatures = new ObservableCollection<FeatureViewModel>();

			// Add the required and default feature groups
			if (requiredFeatures.Count + defaultFeatures.Count > 0)
			{
				// Required and default features share one collapsed group whose title carries
				// their combined count; for example, 2 required and 3 default give a count of 5.
				this.FeatureGroups.Add(new FeatureGroupViewModel
				{
					DisplayName = Obrotro.Cxmi.Common.CxmiResourceManager.GetString("DefaultComponentsCount", (requiredFeatures.Count + defaultFeatures.Count)),
					Features = requiredFeatures.Concat(defaultFeatures).ToList(),
					IsExpanded = false,
				});
			}

			// Add the optional feature group
			if (optionalFeatures.Count > 0)
			{
				this.FeatureGroups.Add(new FeatureGroupViewModel
				{
					DisplayName = Obrotro.Cxmi.Common.CxmiResourceManager.GetString("OptionalComponents"),
					Features = optionalFeatures,
					IsExpanded = true,
				});
			}


			foreach (FeatureViewModel f in this.Features)
			{
				f.WhenSelected(feature => this.OnFeatureSelected((FeatureViewModel)feature));
				f.WhenDeselected(feature => this.OnFeatureDeselected((FeatureViewModel)feature));
			}

			// Required features are flagged only after the selection callbacks are attached.
			foreach (FeatureViewModel f in requiredFeatures)
			{
				f.IsRequired = true;
			}
		}

		private void OnFeatureSelected(FeatureViewModel feature)
		{
			this.SelectedFeatures.Add(feature);

				// copy any missing/required prerequisites from the feature to this collection
				this.MissingPrerequisites.AddUniqueEnum(
					feature.MissingPrerequisites,
					(vm1, vm2) => (vm1.Item == vm2.Item));

			// While the feature stays selected, this subscription keeps the role's list updated.
			feature.MissingPrerequisites.CollectionChanged +=
				this.FeaturePrerequisites_CollectionChanged;
		}

		private void OnFeatureDeselected(FeatureViewModel feature)
		{
			// Only prerequisites whose IsModifiable is true are removed, and the removal matches
			// by Equals rather than by Item.
			this.SelectedFeatures.Remove(feature);

				// remove any missing prerequisites that are no longer needed
				this.MissingPrerequisites.RemoveAllEnum(feature.MissingPrerequisites.Where(NotBeingUsed));

			// Unsubscribing mirrors OnFeatureSelected, so a deselected feature's later changes no
			// longer reach the role.
			feature.MissingPrerequisites.CollectionChanged -=
				this.FeaturePrerequisites_CollectionChanged;
		}

		void FeaturePrerequisites_CollectionChanged(
			object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only Add and Remove are handled; other actions such as Reset leave the role's list
			// unchanged.
			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					this.MissingPrerequisites.AddUnique(
						e.NewItems,
						(vm1, vm2) => (vm1.Item == vm2.Item));
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					
					// A removed prerequisite leaves the role's list only if it is modifiable or
					// its package is still NotInstalled, matched by Item.
					this.MissingPrerequisites.RemoveAll(
						e.OldItems,
						model => model.IsModifiable || model.Item.InstallState == PackageState.NotInstalled,
						(vm1, vm2) => (vm1.Item == vm2.Item));
					break;
			}
		}

		/// <summary>
		/// Treats a prerequisite as unused exactly when its IsModifiable is true.
		/// </summary>
		private bool NotBeingUsed(PrerequisiteViewModel prereq)
		{
			return prereq.IsModifiable;
		}

		public ObservableCollection<FeatureGroupViewModel> FeatureGroups { get; private set; }
		public ObservableCollection<FeatureViewModel> Features { get; private set; }
		public ObservableCollection<PrerequisiteViewModel> MissingPrerequisites { get; private set; }
		public ObservableCollection<FeatureViewModel> SelectedFeatures { get; private set; }
        public bool IsFullyIntegrated { get; set; }
	}
}
