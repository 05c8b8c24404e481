/*
 * Builds a trace module whose provider comes from the factory and, when a second module is given,
 * becomes a replicating provider that forwards to that module's provider. Each constructor first
 * picks the provider type name from the target module, then sets the provider, then wires the
 * target. That order is needed because SetReplicateToModule reads TraceProvider, which SetProvider
 * has just set.
 */
using System;

namespace Obrotro.Diagnostics.Tracing
{
    public class CdfDualModule : TraceModule
    {
        public CdfDualModule(Type traceModuleInstallerType, TraceModule replicateToModule = null)
        {
            SetProvider(TraceProviderFactory.CreateProvider(traceModuleInstallerType, InitCategoryFilter,
                ChangeCategoryFilter, null, null, GetReplicatingProviderTypeName(replicateToModule)));
            SetReplicateToModule(replicateToModule);
        }

        public CdfDualModule(string moduleName, TraceModule replicateToModule = null)
        {
            SetProvider(TraceProviderFactory.CreateProvider(moduleName, null, InitCategoryFilter,
                ChangeCategoryFilter, null, null, GetReplicatingProviderTypeName(replicateToModule)));
            SetReplicateToModule(replicateToModule);
        }

        public CdfDualModule(string moduleName, string moduleGuid, TraceModule replicateToModule = null)
        {
            SetProvider(TraceProviderFactory.CreateProvider(moduleName, moduleGuid, InitCategoryFilter,
                ChangeCategoryFilter, null, null, GetReplicatingProviderTypeName(replicateToModule)));
            SetReplicateToModule(replicateToModule);
        }

        /// <summary>
        /// A CdfProvider target gets CdfToCdfDualProvider and any other provider gets
        /// CdfToOtherDualProvider. A null target yields null, so no replicating type name is
        /// passed.
        /// </summary>
        private static string GetReplicatingProviderTypeName(TraceModule replicateToModule)
        {
            if (replicateToModule != null)
            {
                if (replicateToModule.TraceProvider is CdfProvider)
                {
                    return typeof(CdfToCdfDualProvider).AssemblyQualifiedName;
                }
                else
                {
                    return typeof(CdfToOtherDualProvider).AssemblyQualifiedName;
                }
            }
            return null;
        }

        private void SetReplicateToModule(TraceModule replicateToModule)
        {
            // Without a target the provider is left as created.
            if (replicateToModule == null)
            {
                return;
            }
            // The cast needs the factory's provider to implement IReplicatingProvider; otherwise
            // it throws InvalidCastException.
            var provider = (IReplicatingProvider) TraceProvider;
            provider.ReplicateToProvider = replicateToModule.TraceProvider;
        }
    }
}
