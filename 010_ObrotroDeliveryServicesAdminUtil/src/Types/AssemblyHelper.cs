/*
 * Loads an assembly from a file path and creates one instance of each public type that carries
 * attribute TA, passes the optional predicate and can be cast to TO. Any failure while loading,
 * scanning or instantiating is logged and rethrown as AssemblyLoadException, so the caller gets
 * either the full list or an exception, never a partial list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Types
{
    public class AssemblyHelper : IAssemblyHelper
    {
        public IList<TO> GetAttributedObjectsFromAssembly<TA, TO>(string assemblyPath, Predicate<Type> predicate)
            where TA : Attribute 
            where TO : class
        {
            IList<TO> result = new List<TO>();
            try
            {
                Logger.TraceInfo(string.Format("Loading assembly '{0}'", assemblyPath));
                
                Assembly assembly = Assembly.LoadFrom(assemblyPath);

                Type[] types = assembly.GetExportedTypes();
                foreach (Type type in types)
                {
                    // Inherit is false, so the attribute must be declared on the type itself; one
                    // inherited from a base class does not count.
                    object[] attributes = type.GetCustomAttributes(typeof(TA), false);
                    if (attributes.Length > 0)
                    {
                        if (predicate == null || predicate(type))
                        {
                            Logger.TraceInfo(string.Format("Adding object of type '{0}'", type.FullName));
                            
                            // CreateInstance needs a public parameterless constructor; a type
                            // without one throws, which aborts the whole scan through the catch
                            // below. A created object not assignable to TO is logged and skipped
                            // instead.
                            var instance = Activator.CreateInstance(type) as TO;
                            if (instance == null)
                            {
                                Logger.TraceError(string.Format(
                                    "Object of type '{0}' not castable to type '{1}'", type.FullName,
                                    typeof(TO).FullName));
                            }
                            else
                            {
                                result.Add(instance);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, string.Format("Unable to load type from '{0}'", assemblyPath));
                throw new AssemblyLoadException(string.Format(Resources.AssemblyHelper_Error_loading_assembly, assemblyPath), ex);
            }
            return result;
        }
    }
}
