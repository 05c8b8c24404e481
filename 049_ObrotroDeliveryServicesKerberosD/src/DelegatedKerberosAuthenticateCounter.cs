/*
 * Defines a stopwatch-based average-rate counter for delegated Kerberos authentication, and an
 * installer that registers its category. Both read the category from Constants, and the counter's
 * name is used both when constructing it and when building creation data, so runtime and
 * install-time definitions match.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;

using System.Diagnostics;
using System.ComponentModel;

using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server.Counters 
{
    public class DelegatedKerberosAuthenticateCounter : AverageRateTotalCounterStopWatch 
    {

        public const String AuthenticationCounterName = "Authenticate";
        
        /// <summary>
        /// Opens the counter under the same category and name that the installer registers.
        /// </summary>
        public DelegatedKerberosAuthenticateCounter() :
            base(Constants.Category,AuthenticationCounterName,true)
        {
        }

        /// <summary>
        /// Static, so the installer can get the definitions without creating a counter instance.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(AuthenticationCounterName);
        }
    }    
    
    /// <summary>
    /// RunInstaller(true) makes installation tools such as InstallUtil run this installer for the
    /// assembly.
    /// </summary>
    [RunInstaller(true)]
    public class PerformanceCountersInstaller : System.Configuration.Install.Installer
    {
        public PerformanceCountersInstaller()
        {


            // SingleInstance means the category's counters have no named instances, and the help
            // text reuses the category name.
            PerformanceCounterInstaller perfCounterInstaller = new PerformanceCounterInstaller
                                                                   {
                                                                       CategoryName = Constants.Category, 
                                                                       CategoryHelp = Constants.Category,
                                                                       CategoryType =
                                                                           PerformanceCounterCategoryType.
                                                                           SingleInstance
                                                                   };

            // Add the counter creation data to the performance counter installer.
            perfCounterInstaller.Counters.AddRange(DelegatedKerberosAuthenticateCounter.CreateCounterCreationData());

            // Add the performance counter installer to the installers collection.
            Installers.Add(perfCounterInstaller);
        }

    } 
            
}
