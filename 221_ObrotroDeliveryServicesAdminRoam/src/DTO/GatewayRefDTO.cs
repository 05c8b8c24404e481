/*
 * Refers to a gateway by RefId and marks whether it is the default. Each setter raises
 * PropertyChanged with its property name, even when the value is unchanged. The event is declared
 * without implementing INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class GatewayRefDto
    {
        public bool Default
        {
            get { return def; }
            set
            {
                def = value;
                RaisePropertyChanged("Default");
            }
        }

        public string RefId
        {
            get { return refId; }
            set
            {
                refId = value;
                RaisePropertyChanged("RefId");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private string refId;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Writing this public field directly skips the Default notification.
        /// </summary>
        public bool def;
    }
}
