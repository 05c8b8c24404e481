/*
 * Plain holder for one named group of feature view models that are shown together; IsExpanded only
 * stores the new value and raises no change notification.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class FeatureGroupViewModel
    {
        private bool _isExpanded;

        public string DisplayName { get; set; }
        public List<FeatureViewModel> Features { get; set; }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value) _isExpanded = value;
            }
        }
    }
}
