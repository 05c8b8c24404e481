using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class representing section of the configuration of a StoreFront Windows Service
    /// </summary>
    public class ServiceHosts : List<ServiceHost>, IConfigObject
    {
        /// <summary>
        /// Null means no minimum thread count is set.
        /// </summary>
        public int? MinimumThreadPoolThreads { get; set; }

        /// <summary>
        /// The thread minimum is copied along with deep copies of each host.
        /// </summary>
        public ServiceHosts Clone()
        {
            var clone = new ServiceHosts
                            {
                                MinimumThreadPoolThreads = MinimumThreadPoolThreads
                            };
            
            ForEach(host => clone.Add(host.Clone()));
            return clone;
        }
    }
}
