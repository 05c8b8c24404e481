namespace Obrotro.DeliveryServices.Framework.Feature
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Install.ZipPackage;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    ///     A collection of useful tools that can be used to determine dependency information about FeatureClasses and FeatureInstances.
    /// </summary>
    public static class FeatureDependencyHelper
    {
        /// <summary>
        /// Gets root instances in descending order based on a given controller.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <returns>
        /// An ordered list of the guids for root instances.
        /// </returns>
        public static IList<Guid> GetInstanceDeletionOrder(IFrameworkController controller)
        {
            var roodInstances = controller.FindRootInstances();
            // With no roots the method returns an empty list, even if non-root instances exist.
            if (roodInstances.Count() == 0)
            {
                TraceLine("GetInstanceDeletionOrder: No root instances to remove");
                return new List<Guid>();
            }

            TraceLine("GetInstanceDeletionOrder: Root feature instances that will be removed:");
            foreach (Guid id in roodInstances)
            {
                TraceLine("  {0}", id);
            }

            // Every instance the controller holds is ordered, not only the root ones. Roots are
            // only traced above and returned when none exist.
            var dependencies = GetInstanceDependencyMap(controller);
            var remainingGuids = new HashSet<Guid>(
                controller.FeatureInstances
                          .Select(fi => fi.Id));
            var removed = BuildRemovalOrder(remainingGuids, dependencies);
            return removed;
        }

        /// <summary>
        /// Builds a list of feature class identifiers that can be used to uninstall feature classes in the correct order.
        /// </summary>
        /// <param name="featureClasses">Collection of feature classes.</param>
        /// <returns>List of ordered feature classes to uninstall.</returns>
        public static IEnumerable<Guid> GetClassUninstallOrder(ICollection<FeatureClass> featureClasses)
        {
            //First build a map of all the internal dependencies in the feature class collection.
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetClassDependencyMap(featureClasses);

            //Now build the order by repeatedly going through the collection removing feature classes 
            //that have no more dependencies in the collection.
            //as we go, we build up a list of the feature classes in the order that they can be uninstalled.
            var remainingGuids = new HashSet<Guid>(
                featureClasses
                    .Select(fc => fc.Type));
            IList<Guid> removed = BuildRemovalOrder(remainingGuids, dependencies);
            
            return removed;
        }


        /// <summary>
        /// Determines the class of the uninstall of features in the correct order i.e. the reversed install order.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="classesToInstall">The classes to install.</param>
        /// <returns>The reverse of the install collection.</returns>
        public static IEnumerable<Guid> GetClassUninstallOrder(IFrameworkController controller, IEnumerable<Guid> classesToInstall)
        {
            //First build a map of all the internal dependencies in the feature class collection.
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetClassDependencyMap(controller.FeatureClasses);

            //Now build the order by repeatedly going through the collection removing feature classes 
            //that have no more dependencies in the collection.
            //as we go, we build up a list of the feature classes in the order that they can be uninstalled.
            var remainingGuids = new HashSet<Guid>(classesToInstall);
            // Each id in classesToInstall must be a Type the controller holds, or HasDependencies
            // throws.
            IList<Guid> removed = BuildRemovalOrder(remainingGuids, dependencies);

            return removed;
        }

        /// <summary>
        /// Gets the order of of classes in the install from the featureClasses.  The ones that need to be at the bottom are at the top
        /// </summary>
        /// <param name="featureClasses">
        /// The feature classes to order.
        /// </param>
        /// <returns>
        /// A FeatureClass install order.
        /// </returns>
        public static ReadOnlyCollection<FeatureClass> GetClassInstallOrder(List<FeatureClass> featureClasses)
        {
            Dictionary<Guid, HashSet<FeatureDependency>>
                dependencies = GetClassDependencyMap(new ReadOnlyCollection<FeatureClass>(featureClasses));
            var remainingGuids = new HashSet<Guid>(featureClasses.Select(fc => fc.Type));
            var removed = BuildRemovalOrder(remainingGuids, dependencies);

            // revere the list
            var installOrder = removed.Reverse().ToList();

            var classes =
                installOrder.Select(guid => featureClasses.First(fc => fc.Type.Equals(guid))).ToList();

            return new ReadOnlyCollection<FeatureClass>(classes);
        }

        /// <summary>
        /// Gets the order of of packages in the install from the featureClasses.  The ones that need to be installed first are at the top
        /// </summary>
        /// <param name="controller">
        /// The controller which holds all framework installed features
        /// </param>
        /// <param name="classesToInstall">
        /// The feature classes to be installed.
        /// </param>
        /// <returns>
        /// A FeatureClass install order.
        /// </returns>
        public static IEnumerable<Guid> GetClassInstallOrder(IFrameworkController controller, IEnumerable<Guid> classesToInstall)
        {
            var packages = GetPackageDependencyMap(controller);

            var remainingGuids = new HashSet<Guid>(classesToInstall);
            // Every class id passed in must be the Identifier of a package on disk, or
            // HasDependencies throws. The removal order is reversed, so things that others depend
            // on come first.
            var removed = BuildRemovalOrder(remainingGuids, packages);

            // revere the list
            var classes = removed.Reverse();
            return classes;
        }

        /// <summary>
        /// Takes a set of remaining guids and the dependencies of a collection and adds them into an appropriate order based on their dependencies.
        /// </summary>
        /// <param name="remainingGuids">The initial collection of guids that we need to place into an order.</param>
        /// <param name="dependencies">The mapping of the dependencies.</param>
        /// <returns>The ordered list of guids.</returns>
        private static IList<Guid> BuildRemovalOrder(ICollection<Guid> remainingGuids, Dictionary<Guid, HashSet<FeatureDependency>> dependencies)
        {
            IList<Guid> removed = new List<Guid>();
            // Each pass takes only the first guid with no pending dependents and then restarts the
            // scan, so the result is a leaf-first order. If a cycle leaves every remaining guid
            // blocked, no pass removes anything and this loop never ends.
            while (remainingGuids.Count > 0)
            {
                // The set is copied to a list so it can be changed while the scan runs. The break
                // stops after one removal, so each outer pass costs a full scan. That gives
                // quadratic time in the number of guids.
                foreach (Guid guid in remainingGuids.ToList())
                {
                    if (!HasDependencies(guid, remainingGuids, dependencies))
                    {
                        removed.Add(guid);
                        remainingGuids.Remove(guid);
                        // Stopping here means later guids are checked again against the smaller
                        // set on the next pass.
                        break;
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Gets an ordered list of instances to delete.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="instanceIds">
        /// The instance ids.
        /// </param>
        /// <param name="recursive">
        /// The recursive.
        /// </param>
        /// <returns>
        /// Of the instance ids.
        /// </returns>
        public static IList<Guid> GetInstanceDeletionOrder(IFrameworkController controller, ICollection<Guid> instanceIds, bool recursive)
        {
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetInstanceDependencyMap(controller);

            // If the removal list is to be processed recursively the descendents should be added to the collection of
            // items to be removed to correctly calculate dependencies.
            HashSet<Guid> childrenToRemove = new HashSet<Guid>();
            if (recursive)
            {
                foreach (Guid instanceId in instanceIds)
                {
                    // Descendants of every requested id are collected first. A dependent that lies
                    // inside one of these subtrees is then not counted as an outside blocker.
                    foreach (Guid descendent in GetDescendents(controller, instanceId))
                    {
                        childrenToRemove.Add(descendent);
                    }
                }
            }

            var directlyDependentInstances = new HashSet<Guid>();
            foreach (var instanceId in instanceIds)
            {
                // This gathers the full transitive closure of instances that depend on any
                // requested id. Requested ids that depend on each other can end up in this set
                // too.
                AddInstanceDependencies(instanceId, directlyDependentInstances, dependencies);
            }

            // Only descendants are subtracted, not instanceIds themselves. With recursive false
            // nothing is subtracted, so any dependent at all, children included, blocks the
            // deletion.
            directlyDependentInstances.ExceptWith(childrenToRemove);

            if (directlyDependentInstances.Count > 0)
            {
                throw new FeatureInstanceDependenciesExistException(directlyDependentInstances);
            }

            // A descendant shared by two requested ids appears once in the set. Concat can still
            // repeat an id that is both requested and a descendant, and that repeat is passed
            // straight to the ordering.
            var allChildrenToRemove = childrenToRemove.Concat(instanceIds).ToList();

            IList<Guid> orderedRemoval = BuildRemovalOrder(allChildrenToRemove, dependencies);

            TraceChildRemovalOrder(controller, orderedRemoval);

            return orderedRemoval;
        }

        /// <summary>
        /// Gets an ordered list of instances to delte.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="instanceId">
        /// The instance id.
        /// </param>
        /// <param name="recursive">
        /// The recursive.
        /// </param>
        /// <returns>
        /// The ordered instances.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The controller cannot be null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The instanceId be the empty Guid.
        /// </exception>
        public static IList<Guid> GetInstanceDeletionOrder(IFrameworkController controller, Guid instanceId, bool recursive)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            // Sanity check input and initialize
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("instanceId");
            }

            IList<Guid> childrenToRemove = GetDescendents(controller, instanceId);

            // Refusing here when children exist and recursive is false keeps a deletion from
            // leaving orphans behind.
            if (!recursive && childrenToRemove.Count > 0)
            {
                throw new FeatureInstanceHasChildrenException(instanceId);
            }

            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetInstanceDependencyMap(controller);

            // Attempt removal of instance and children if any.
            // First build a list of all dependent instances and
            // remove any that do not belong to the family tree.
            var directlyDependentInstances = new HashSet<Guid>();
            AddInstanceDependencies(instanceId, directlyDependentInstances, dependencies);
            // What is left after removing the subtree are instances outside the family tree that
            // still depend on it. Those block the deletion.
            directlyDependentInstances.ExceptWith(childrenToRemove);

            if (directlyDependentInstances.Count > 0)
            {
                throw new FeatureInstanceDependenciesExistException(directlyDependentInstances);
            }

            // Only descendants are ordered. The instance is added last by hand, so it is always
            // removed after its whole subtree.
            IList<Guid> orderedRemoval = BuildRemovalOrder(childrenToRemove, dependencies);
            
            TraceChildRemovalOrder(controller, orderedRemoval);

            // This instance has to be the last to be removed of the entire graph.
            orderedRemoval.Add(instanceId);
            return orderedRemoval;
        }

        /// <summary>
        /// Checks the guid map for dependencies on a particular guid.
        /// </summary>
        /// <param name="guid">
        /// The guid to check for dependent guids.
        /// </param>
        /// <param name="remainingGuids">
        /// The remaining guids.
        /// </param>
        /// <param name="dependencies">
        /// The dependencies.
        /// </param>
        /// <returns>
        /// If the guid has dependencies.
        /// </returns>
        private static bool HasDependencies(Guid guid, ICollection<Guid> remainingGuids, IDictionary<Guid, HashSet<FeatureDependency>> dependencies)
        {
            // Throws KeyNotFoundException if guid has no entry in the map; every guid placed in
            // the remaining set must be a key of the map. An entry lists the ids that depend on
            // guid, so true means something still pending must go before it.
            return dependencies[guid].Any(dependent => remainingGuids.Contains(dependent.DependentId));
        }

        /// <summary>
        /// Builds an instance dependency map of all the instances in a framework
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <returns>
        /// A class dependency map.
        /// </returns>
        private static Dictionary<Guid, HashSet<FeatureDependency>> GetInstanceDependencyMap(IFrameworkController controller)
        {
            // First build up the mapping of all dependencies on all instances and empty dependency map.
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = controller.FeatureInstances.ToDictionary(
                fi => fi.Id,
                _ => new HashSet<FeatureDependency>());
            foreach (var instance in controller.FeatureInstances)
            {
                if (!instance.ParentInstance.Equals(Guid.Empty))
                {
                    if (!dependencies.ContainsKey(instance.ParentInstance))
                    {
                        Trace.WriteLine(string.Format("WARNING: The parent of Feature {0} with Id {1} does not exist in FeatureInstances", instance.Id, instance.ParentInstance));
                    }

                    // The parent key holds its children as dependents, so a child is always
                    // ordered before its parent for removal. If the warning above fired, this
                    // indexer still throws KeyNotFoundException; the warning only adds a trace
                    // line first.
                    dependencies[instance.ParentInstance].Add(
                        new FeatureDependency
                        {
                            DependentId = instance.Id,
                            IsDirect = true
                        });
                }

                if (instance.AdditionalInstanceDependencies != null)
                {
                    foreach (FeatureDependency dependecy in instance.AdditionalInstanceDependencies)
                    {
                        if (!dependencies.ContainsKey(dependecy.DependentId))
                        {
                            Trace.WriteLine(string.Format("WARNING: The dependency {0} does not exist in dependencies", dependecy.DependentId));
                        }

                        // The entry is inverted. The instance this one depends on gets this
                        // instance as its dependent. A dependency on an instance the controller
                        // does not hold throws here, right after its warning.
                        dependencies[dependecy.DependentId].Add(
                            new FeatureDependency
                            {
                                DependentId = instance.Id,
                                IsDirect = true
                            });
                    }
                }
            }

            return dependencies;
        }

        /// <summary>
        /// Builds a map of classes and their dependencies.
        /// </summary>
        /// <param name="featureClasses">
        /// The feature classes for which to build a dependency map.
        /// </param>
        /// <returns>
        /// A class dependency map.
        /// </returns>
        private static Dictionary<Guid, HashSet<FeatureDependency>> GetClassDependencyMap(ICollection<FeatureClass> featureClasses)
        {
            // First build up the mapping of all dependencies on all feature classes.
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = featureClasses.ToDictionary(
                fc => fc.Type,
                _ => new HashSet<FeatureDependency>());
            foreach (var featureClass in featureClasses)
            {
                // Parents and dependencies outside the given collection are skipped, unlike the
                // instance and package maps. The order therefore only ranks classes within the
                // collection itself.
                if (!featureClass.ParentType.Equals(Guid.Empty) && dependencies.ContainsKey(featureClass.ParentType))
                {
                    dependencies[featureClass.ParentType].Add(
                        new FeatureDependency
                        {
                            DependentId = featureClass.Type,
                            IsDirect = true
                        });
                }

                if (featureClass.ClassDependencies != null)
                {
                    // IsDirect is carried over from the declared dependency. Ordering ignores it,
                    // because the check only looks at DependentId.
                    foreach (var dependecy in
                        featureClass.ClassDependencies
                                    .Where(dependent => dependencies.ContainsKey(dependent.DependentId)))
                    {
                        dependencies[dependecy.DependentId].Add(
                            new FeatureDependency
                            {
                                DependentId = featureClass.Type,
                                IsDirect = dependecy.IsDirect
                            });
                    }
                }
            }

            return dependencies;
        }

        /// <summary>
        /// Gets the package infos.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <returns>
        /// An enumerable collection of PackageInfos.
        /// </returns>
        private static IEnumerable<PackageInfo> GetPackageInfos(IFrameworkController controller)
        {
            DSRegistry registry = DSRegistry.GetRegistry();
            DSPath path = registry.Path;
            DirectoryInfo zipDirectory = new DirectoryInfo(path.PackagesPath);
            // Every *.zip in the packages folder is read, not only the ones being installed. The
            // map therefore covers every package that is present.
            var zipFiles = zipDirectory.GetFiles("*.zip").ToList().Select(zipFile => PackageInfo.BuildPackageInfo(zipFile, controller)).ToList();
            return zipFiles;
        }

        /// <summary>
        /// Gets the package dependency map.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <returns>
        /// A package install order
        /// </returns>
        private static Dictionary<Guid, HashSet<FeatureDependency>> GetPackageDependencyMap(IFrameworkController controller)
        {
            //First we get all the packages and make a dependency map.
            var packageInfos = GetPackageInfos(controller);
            // ToDictionary throws ArgumentException if two package files report the same
            // Identifier.
            var packages = packageInfos.ToDictionary(
                pkg => pkg.Identifier,
                _ => new HashSet<FeatureDependency>());

            // foreach package, see what it's parent is and add to a hashset
            foreach (var pkgInfo in packageInfos)
            {
                var guid = Guid.Empty;
                if (!guid.Equals(pkgInfo.ParentIdentifier))
                {
                    // A package whose parent is not among the zip files found throws
                    // KeyNotFoundException. The same holds for any listed dependency below.
                    packages[pkgInfo.ParentIdentifier].Add(
                        new FeatureDependency
                        {
                            DependentId = pkgInfo.Identifier,
                            IsDirect = true
                        });
                }

                if (pkgInfo.Dependencies != null)
                {
                    foreach (FeatureDependency dependency in pkgInfo.Dependencies)
                    {
                        packages[dependency.DependentId].Add(
                        new FeatureDependency
                        {
                            DependentId = pkgInfo.Identifier,
                            IsDirect = dependency.IsDirect
                        });
                    }
                }
            }

            return packages;
        }

        /// <summary>
        /// Traces the remove order.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="allChildrenToRemove">
        /// All remain.
        /// </param>
        private static void TraceChildRemovalOrder(IFrameworkController controller, IEnumerable<Guid> allChildrenToRemove)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Sub instance feature removal order:");
            foreach (Guid guid in allChildrenToRemove)
            {
                var inst = controller.GetInstance(guid);
                // Throws if an id has no instance, or its class is not known to the controller.
                FeatureClass className = controller.GetClass(inst.ClassType);
                stringBuilder.AppendLine("Class Name " + className.Name + " Instance Id (" + guid + ")");
            }

            stringBuilder.AppendLine("Sub instance feature removal order ends.");

            // The built text goes through string.Format as a format string. A brace in a class
            // name would make it throw FormatException.
            TraceLine(stringBuilder.ToString());
        }

        /// <summary>
        /// Ensures that the dependencies listed by the class exist.
        /// </summary>
        /// <param name="controller">
        /// The feature controller that will be searched for the dependencies. 
        /// </param>
        /// <param name="featureClass">
        /// The feature class for which to verify dependencies.
        /// </param>
        /// <exception cref="ClassDependencyNotFoundException">
        /// The framework class does not contain their dependencies
        /// </exception>
        public static void VerifyFeatureClassDependencies(IFrameworkController controller, FeatureClass featureClass)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            TraceLine("VerifyFeatureClassForAdd: Checking the feature class dependencies");

            // Check the dependencies to ensure that they are okay.
            var missingDependencies = GetMissingClasses(controller, featureClass.ClassDependencies);
            if (missingDependencies.Count > 0)
            {
                throw new ClassDependencyNotFoundException(featureClass.Type, missingDependencies);
            }

            TraceLine("VerifyFeatureClassForAdd: The feature class dependencies exist");
        }

        /// <summary>
        /// Ensures that the dependencies listed by the class exist
        /// looks into the parent type dependency to ensure that it also exists.
        /// </summary>
        /// <param name="controller">
        /// The feature controller that will be searched for the dependencies. 
        /// </param>
        /// <param name="featureClass">
        /// The feature class for which to verify dependencies.
        /// </param>
        /// <exception cref="ClassDependencyNotFoundException">
        /// The framework class does not contain their dependencies
        /// </exception>
        public static void VerifyFeatureClassDependenciesWithParent(IFrameworkController controller, FeatureClass featureClass)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            TraceLine("VerifyFeatureClassForAdd: Checking the feature class dependencies");

            // Check the dependencies to ensure that they are okay.
            var dependencies = GetDependencies(featureClass);
            var missingDependencies = GetMissingClasses(controller, dependencies);
            if (missingDependencies.Count > 0)
            {
                throw new ClassDependencyNotFoundException(featureClass.Type, missingDependencies);
            }

            TraceLine("VerifyFeatureClassForAdd: The feature class dependencies exist");
        }

        /// <summary>
        /// Finds classes that are listed as dependencies, but not currently known 
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="classDependencies">
        /// The class dependencies.
        /// </param>
        /// <returns>
        /// The list of Guids that have not been found
        /// </returns>
        public static IList<Guid> GetMissingClasses(IFrameworkController controller, IEnumerable<FeatureDependency> classDependencies)
        {
            // A null dependency list is treated as empty, which gives no missing classes.
            var missingDependencies = (classDependencies ?? new List<FeatureDependency>())
                .Where(dependent => controller.GetClass(dependent.DependentId) == null)
                .Select(dependent => dependent.DependentId);
            return missingDependencies.ToList();
        }

        /// <summary>
        /// Finds instance dependencies that are in the controller.
        /// </summary>
        /// <param name="featureClass">
        /// The featureClass to lookup.
        /// </param>
        /// <param name="parent">
        ///  the parent feature instance.
        /// </param>
        /// <returns>
        /// The list of missing classes.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// featureClass is null parent is non null and has a Guid.Empty for a parent.
        /// </exception>
        /// <exception cref="ControllerNotSetException">
        /// The controller is not set on the feature instance.
        /// </exception>
        public static IList<Guid> GetMissingInstanceDependencies(FeatureClass featureClass, IFeatureInstance parent)
        {
            Trace.WriteLine("FeatureControllerBase::GetMissingInstanceDependencies: Checking for missing instance dependencies");

            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            var controller = featureClass.FrameworkController;
            if (controller == null)
            {
                throw new ArgumentNullException("featureClass.FrameworkController");
            }
            
            // There is an exception for this method for root level features. The parent type
            // is always empty and the class should not have any direct dependencies
            if (parent == null)
            {
                Trace.WriteLine("FeatureControllerBase::GetMissingInstanceDependencies: Is a root level feature");
                if (featureClass.ParentType != Guid.Empty)
                {
                    throw new ArgumentNullException("parent");
                }

                // A root feature has no root instance to hold a direct dependency, so any direct
                // dependency is rejected. This throws a NullReferenceException if
                // ClassDependencies is null.
                if (featureClass.ClassDependencies.Any(d => d.IsDirect))
                {
                    Trace.WriteLine("FeatureControllerBase::GetMissingInstanceDependencies: There were illegal direct dependencies in a root level feature");
                    throw new InvalidRootDependencyException { ClassName = featureClass.Name };
                }
            }

            // For a root feature this stays null. Scoped lookups below then receive a null root.
            var rootParentInstance = parent == null ? null : controller.GetInstance(parent.RootInstance);

            // Locate missing dependencies.
            var missingDependenices = new List<Guid>();
            foreach (var dependency in featureClass.ClassDependencies)
            {
                if (dependency.IsDirect)
                {
                    Trace.WriteLine(string.Format("FeatureControllerBase::GetMissingInstanceDependencies: Checking direct dependency on {0}", dependency.DependentId));

                    // The class is expected to exist scoped to the root Instance.
                    var instances = controller.GetDescendentInstancesOfClass(rootParentInstance, dependency.DependentId);
                    if (instances.Count == 0)
                    {
                        Trace.WriteLine(string.Format("FeatureControllerBase::GetMissingInstanceDependencies: Direct dependency for class {0} missing instance of class {1}", featureClass.Type, dependency.DependentId));
                        missingDependenices.Add(dependency.DependentId);
                    }
                }
                else
                {
                    Trace.WriteLine(string.Format("FeatureControllerBase::GetMissingInstanceDependencies: Checking indirect dependency on {0}", dependency.DependentId));

                    // This hunk is looking for dependencies in any root instances. Because we are dealing with
                    // complete feature assemblies, that is each root instance has an entire hierarchy of feature instances
                    // all the instances will be scoped to root instances. 
                    //
                    // When any root instance contains a feature of the dependent class all is good, failing the whole search
                    // constitutes a failure.
                    var instances = controller.GetInstancesOfClass(dependency.DependentId);

                    // When a parent exists, a match only counts if it lives under a different root
                    // than the parent's. For example, if every instance of the class is under the
                    // parent's own root, it is reported missing.
                    var noneFound = instances.Count == 0 ||
                        rootParentInstance != null && !instances.Any(d => d.RootInstance != rootParentInstance.Id);
                    if (noneFound)
                    {
                        Trace.WriteLine(string.Format("FeatureControllerBase::GetMissingInstanceDependencies: Indirect dependency for class {0} missing instance of class {1}", featureClass.Type, dependency.DependentId));
                        missingDependenices.Add(dependency.DependentId);
                    }
                }
            }

            return missingDependenices;
        }

        /// <summary>
        /// Finds all direct dependents for a particular feature class.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="classId">
        /// The id of the class for which to find dependent classes.
        /// </param>
        /// <returns>
        /// All featureclasses that are directly dependent on the input.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The class Id is empty and therefore cannot be used to inspect dependents.
        /// </exception>
        public static IList<FeatureClass> GetDirectClassDependents(IFrameworkController controller, Guid classId)
        {
            if (classId == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("classId");
            }

            return controller.FeatureClasses.Where(featureClass => IsClassDirectlyDependentUpon(featureClass, classId)).ToList();
        }

        /// <summary>
        /// Determines if a class is directly dependant upon by the potential dependent.
        /// </summary>
        /// <param name="potentialDependent">
        /// The potential dependent.
        /// </param>
        /// <param name="classId">
        /// The class id.
        /// </param>
        /// <returns>
        /// If the potential dependent directly depends on the class specified by the classId.
        /// </returns>
        private static bool IsClassDirectlyDependentUpon(FeatureClass potentialDependent, Guid classId)
        {
            // Throws if ClassDependencies is null. A parent type also counts as a direct
            // dependency.
            if (potentialDependent.ClassDependencies.Any(d => d.DependentId == classId))
            {
                return true;
            }

            return potentialDependent.ParentType.Equals(classId);
        }

        /// <summary>
        /// Gets the descendents of a node.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="instanceId">
        /// The instance id.
        /// </param>
        /// <returns>
        /// The descendents.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The instanceId must not be an empty Guid.
        /// </exception>
        private static IList<Guid> GetDescendents(IFrameworkController controller, Guid instanceId)
        {
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentNullException("instanceId");
            }

            List<Guid> descendents = new List<Guid>();

            IList<Guid> children = GetChildren(controller, instanceId);

            foreach (var child in children)
            {
                descendents.Add(child);
                // Depth-first walk: each child is followed by its own subtree. A cycle in parent
                // links would recurse without end.
                descendents.AddRange(GetDescendents(controller, child));
            }

            return descendents;
        }

        /// <summary>
        ///     Get a list of child ids for a given node
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="instanceId">
        /// Id of the feature instance (node) for which to find children.
        /// </param>
        /// <returns>
        /// The of the children of this node.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The instanceId must not be an empty Guid.
        /// </exception>
        private static IList<Guid> GetChildren(IFrameworkController controller, Guid instanceId)
        {
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentNullException("instanceId");
            }

            IEnumerable<IFeatureInstance> instances = controller.FeatureInstances;
            // Each call scans every instance, so walking a tree of n instances costs on the order
            // of n squared.
            IEnumerable<IFeatureInstance> children = instances.Where(instance => instance.ParentInstance.Equals(instanceId));
            return children.Select(child => child.Id).ToList();
        }

        /// <summary>
        /// Gets dependencies for a particular feature class including the direct.
        /// </summary>
        /// <param name="featureClass">The feature class for which to find dependencies.</param>
        /// <returns>An enumeration of the dependents.</returns>
        public static IList<FeatureDependency> GetDependencies(FeatureClass featureClass)
        {
            var dependencies = new List<FeatureDependency>();
            if (featureClass.ClassDependencies != null)
            {
                // A copy is made so that adding the parent below doesn't change the class's own
                // list.
                dependencies = new List<FeatureDependency>(featureClass.ClassDependencies);
            }

            if (!featureClass.ParentType.Equals(Guid.Empty))
            {
                // The parent is reported as a direct dependency, so checks that use this list also
                // require the parent.
                dependencies.Add(new FeatureDependency { DependentId = featureClass.ParentType, IsDirect = true });
            }

            return dependencies;
        }

        /// <summary>
        /// Gets dependencies for instances including the direct.
        /// </summary>
        /// <param name="featureInstance">
        /// The featureInstance for which to get dependencies.
        /// </param>
        /// <returns>
        /// An enumeration of the dependents.
        /// </returns>
        public static IList<FeatureDependency> GetDependencies(IFeatureInstance featureInstance)
        {
            var dependencies = new List<FeatureDependency>();
            if (featureInstance.AdditionalInstanceDependencies != null)
            {
                // A copy is made so the instance's stored list is never changed here.
                dependencies = new List<FeatureDependency>(featureInstance.AdditionalInstanceDependencies);
            }

            if (!featureInstance.ParentInstance.Equals(Guid.Empty))
            {
                dependencies.Add(new FeatureDependency { DependentId = featureInstance.ParentInstance, IsDirect = true });
            }

            return dependencies;
        }

        /// <summary>
        /// Gets instance dependencies.
        /// </summary>
        /// <param name="current">
        /// The current.
        /// </param>
        /// <param name="knownDependencies">
        /// The known dependencies.
        /// </param>
        /// <param name="directDependencies">
        /// The direct dependencies.
        /// </param>
        private static void AddInstanceDependencies(
            Guid current,
            HashSet<Guid> knownDependencies,
            IDictionary<Guid, HashSet<FeatureDependency>> directDependencies)
        {
            // First build all the known dependencies.
            foreach (FeatureDependency depend in directDependencies[current])
            {
                var dependent = depend;
                // The known set is checked before recursing, so each instance is visited once and
                // cycles end here. Any is a linear scan, though Contains on the HashSet would give
                // the same answer.
                if (!knownDependencies.Any(dep => dep == dependent.DependentId))
                {
                    knownDependencies.Add(depend.DependentId);
                    // Recursion depth grows with the length of the dependency chain.
                    AddInstanceDependencies(depend.DependentId, knownDependencies, directDependencies);
                }
            }
        }

        /// <summary>
        ///     Builds the additional instance dependencies.
        /// </summary>
        /// <param name="instance">
        ///     The instance.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///    The instance cannot be null
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The instances framework controller cannot be null
        /// </exception>
        /// <exception cref="FeatureInstanceDependencyNotFoundException">
        /// A dependent feature instance cannot be found for the required dependency.
        /// </exception>
        public static void BuildAdditionalInstanceDependencies(IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var controller = instance.FrameworkController;
            if (controller == null)
            {
                throw new ArgumentNullException("instance.FrameworkController");
            }

            // Existing links are cleared before being rebuilt, so calling this again replaces them
            // instead of adding duplicates. If a dependency is missing the method throws partway,
            // and only the links found before it remain.
            instance.AdditionalInstanceDependencies.Clear();

            // Find all dependent instances and fail if any
            // of the required direct instances are missing.
            Guid rootParentInstanceId = instance.RootInstance;
            var rootParentInstance = controller.GetInstance(rootParentInstanceId);

            Trace.WriteLine(
                string.Format(
                    "FeatureInstanceBase::BuildAdditionalInstanceDependencies: Root instance for {0} is {1}",
                    instance.Id,
                    rootParentInstanceId));
            FeatureClass featureClass = controller.GetClass(instance.ClassType);
            // Throws if the class has no ClassDependencies list, and if GetClass returned null.
            foreach (FeatureDependency dependency in featureClass.ClassDependencies)
            {
                IFeatureInstance dependentInstance;
                if (dependency.IsDirect)
                {
                    // When several instances qualify, the first one returned is taken.
                    dependentInstance = controller.GetDescendentInstancesOfClass(rootParentInstance, dependency.DependentId)
                        .FirstOrDefault();

                    // throw an exception when a dependent instance is missing
                    if (dependentInstance == null)
                    {
                        Trace.WriteLine(
                            string.Format(
                                "FeatureInstanceBase::BuildAdditionalInstanceDependencies: Cannot build direct dependency for class {0}, missing instance of class {1}",
                                instance.ClassType,
                                dependency.DependentId));
                        throw new FeatureInstanceDependencyNotFoundException(
                            instance.ClassType,
                            new List<Guid> { dependency.DependentId });
                    }
                }
                else
                {
                    dependentInstance = controller.GetInstancesOfClass(dependency.DependentId).FirstOrDefault(
                        d => d.RootInstance != rootParentInstanceId);

                    // throw an exception when a dependent instance is missing
                    if (dependentInstance == null)
                    {
                        Trace.WriteLine(
                            string.Format(
                                "FeatureInstanceBase::BuildAdditionalInstanceDependencies: Cannot build indirect dependency for class {0}, missing instance of class {1}",
                                instance.ClassType,
                                dependency.DependentId));
                        throw new FeatureInstanceDependencyNotFoundException(
                            instance.ClassType,
                            new List<Guid> { dependency.DependentId });
                    }
                }

                Trace.WriteLine(
                    string.Format(
                        "FeatureInstanceBase:BuildAdditionalInstanceDependencies: Adding {0} dependency {1}",
                        dependency.IsDirect ? "direct" : "indirect",
                        dependentInstance.Id));
                instance.AdditionalInstanceDependencies.Add(
                    new FeatureDependency
                    {
                        DependentId = dependentInstance.Id,
                        IsDirect = dependency.IsDirect
                    });
            }
        }

        /// <summary>
        /// Traces the line.
        /// </summary>
        /// <param name="formatter">
        /// The format that will be used by string.Format to create the output.
        /// </param>
        /// <param name="args">
        /// The arguments that will be used by string.Format to create the output.
        /// </param>
        private static void TraceLine([Localizable(false)] string formatter, params object[] args)
        {
            Trace.WriteLine(string.Format(formatter, args));
        }
    }
}
