// The admin store model's SecureAccessOptions: the store's secure gateway (address, port, STA URLs).
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class SecureAccessOptions
    {
        private readonly List<string> staUrls = new List<string>();

        public bool EnableSecureGateway { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public List<string> STAUrls { get { return staUrls; } }
    }
}
