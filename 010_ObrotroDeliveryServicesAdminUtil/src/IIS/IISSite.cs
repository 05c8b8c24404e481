using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    /// <summary>
    /// The Applications and Bindings lists are created once and never replaced; callers fill them
    /// in place.
    /// </summary>
    public class IISSite
    {
        public virtual long Id { get; set; }

        public virtual string Name { get; set; }

        private readonly List<IISApplication> applications = new List<IISApplication>();

        public List<IISApplication> Applications
        {
            get { return applications; }
        }

        private readonly List<IISBinding> bindings = new List<IISBinding>();

        public List<IISBinding> Bindings
        {
            get { return bindings; }
        }

        /// <summary> Returns the prefered binding when multiple is present on the site.
        /// First, we check where there is a HTTPS binding and use it.
        /// Else, we use HTTP binding.
        /// </summary>
        /// <returns>Prefered bindings between HTTP or HTTPS</returns>
        public virtual IISBinding GetPreferedBinding()
        {
            // HTTPS wins over HTTP, and the first match in list order is taken. The result is null
            // when neither protocol is present.
            IISBinding binding = Bindings.FirstOrDefault(x => x.Protocol == Protocol.HTTPS);
            if (binding == null)
            {
                binding = Bindings.FirstOrDefault(x => x.Protocol == Protocol.HTTP);
            }
            return binding;
        }
    }
}
