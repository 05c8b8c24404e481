// Stand-in for the admin authentication model's Package: a feature package that can be deployed.
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class Package
    {
        public Package()
        {
            DirectDependencies = new List<string>();
            IndirectDependencies = new List<string>();
        }

        public string FeatureClassId { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Version { get; set; }
        public bool IsClassInstalled { get; set; }
        public string ParentFeatureClassId { get; set; }
        public IList<string> DirectDependencies { get; set; }
        public IList<string> IndirectDependencies { get; set; }

        /// <summary>
        /// The features the package needs, direct ones first, each once.
        /// </summary>
        public IList<string> Dependencies
        {
            get { return DirectDependencies.Concat(IndirectDependencies).Distinct().ToList(); }
        }
    }
}
