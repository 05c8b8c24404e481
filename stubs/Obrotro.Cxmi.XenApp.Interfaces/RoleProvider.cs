// Stand-in for the setup engine's role lookup (Obrotro.Cxmi.XenApp.Interfaces): the context's role
// provider answers from the packages the engine holds.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.Cxmi.Common;

namespace Obrotro.Cxmi.XenApp.Interfaces
{
    public static partial class CxmiContextExtensions
    {
        public static IRoleProvider GetRoleProvider(this ICxmiContext context)
        {
            return new EngineRoleProvider(context.Engine);
        }

        private sealed class EngineRoleProvider : IRoleProvider
        {
            private readonly ICxmiEngine engine;

            public EngineRoleProvider(ICxmiEngine engine)
            {
                this.engine = engine;
            }

            public IEnumerable<IPackage> GetPackagesWhere(Func<IPackage, bool> predicate)
            {
                return engine.Packages.Where(predicate);
            }
        }
    }
}
