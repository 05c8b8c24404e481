/*
 * Wraps a FarmSettings object so dialogs can read and edit it through properties. Nearly every
 * property reads or writes the wrapped settings directly and raises no change notification. Only
 * ShowWarningIcon is held here and announced through PropertyChanged. Clone gives a copy whose
 * settings object and lists are separate from the original's.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class FarmViewModel : INotifyPropertyChanged
    {
        private bool showWarningIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        public FarmViewModel(FarmSettings farm)
        {
            Farm = farm;
        }

        /// <summary>
        /// Copies the listed settings into a new FarmSettings, then fills that object's Servers and
        /// Zones lists, so later list changes on either farm do not affect the other. Subscribers
        /// to PropertyChanged are not carried over to the clone.
        /// </summary>
        public FarmViewModel Clone()
        {
            var clone = new FarmViewModel(new FarmSettings
            {
                FarmName = Farm.FarmName,
                LoadBalance = Farm.LoadBalance,
                XMLValidationEnabled = Farm.XMLValidationEnabled,
                XMLValidationSecret = Farm.XMLValidationSecret,
                Platform = Farm.Platform,
                Port = Farm.Port,
                SSLRelayPort = Farm.SSLRelayPort,
                TransportType = Farm.TransportType,
                AllFailedBypassDuration = Farm.AllFailedBypassDuration,
                BypassDuration = Farm.BypassDuration,
                MaxFailedServersPerRequest = Farm.MaxFailedServersPerRequest,
                TicketTimeToLive = Farm.TicketTimeToLive
            });

            // Relies on the new FarmSettings providing its own Servers and Zones lists. AddRange
            // copies the entries, which are immutable strings.
            clone.Farm.Servers.AddRange(Farm.Servers);
            clone.Farm.Zones.AddRange(Farm.Zones);
            clone.ShowWarningIcon = ShowWarningIcon;
            
            return clone;

        }

        /// <summary>
        /// Set only by the constructor; the pass-through properties all depend on it being
        /// non-null.
        /// </summary>
        public FarmSettings Farm
        {
            get;
            private set;
        }

        public string Name
        {
            get { return Farm.FarmName; }
            set { Farm.FarmName = value; }
        }

        public Platform Platform
        {
            get { return Farm.Platform; }
            set { Farm.Platform = value; }
        }

        /// <summary>
        /// Returns the settings' own list, so callers that clear or add servers, as
        /// EditServerFarmViewModel does on save, change Farm directly.
        /// </summary>
        public List<string> Servers
        {
            get { return Farm.Servers; }
        }

        public List<string> Zones
        {
            get { return Farm.Zones; }
        }

        public bool LoadBalance
        {
            get { return Farm.LoadBalance; }
            set { Farm.LoadBalance = value; }
        }

        public bool XMLValidationEnabled
        {
            get { return Farm.XMLValidationEnabled; }
            set { Farm.XMLValidationEnabled = value; }
        }

        public string XMLValidationSecret
        {
            get { return Farm.XMLValidationSecret; }
            set { Farm.XMLValidationSecret = value; }
        }

        public string Port
        {
            get { return Farm.Port; }
            set { Farm.Port = value; }
        }

        public string SSLRelayPort
        {
            get { return Farm.SSLRelayPort; }
            set { Farm.SSLRelayPort = value; }
        }

        public XmlServiceTransport TransportType
        {
            get { return Farm.TransportType; }
            set { Farm.TransportType = value; }
        }

        public int AllFailedBypassDuration
        {
            get { return Farm.AllFailedBypassDuration; }
            set { Farm.AllFailedBypassDuration = value; }
        }

        public int BypassDuration
        {
            get { return Farm.BypassDuration; }
            set { Farm.BypassDuration = value; }
        }

        public int MaxFailedServersPerRequest
        {
            get { return Farm.MaxFailedServersPerRequest; }
            set { Farm.MaxFailedServersPerRequest = value; }
        }

        public int TicketTimeToLive
        {
            get { return Farm.TicketTimeToLive; }
            set { Farm.TicketTimeToLive = value; }
        }

        public bool ShowWarningIcon
        {
            get { return showWarningIcon; }
            set 
            {
                // Raises PropertyChanged only when the value actually changes.
                if (value != showWarningIcon)
                {
                    showWarningIcon = value;
                    InvokePropertyChanged("ShowWarningIcon");
                }
            }
        }

        protected void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            // Copies the handler to a local first, so a subscriber removed between the null check
            // and the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
