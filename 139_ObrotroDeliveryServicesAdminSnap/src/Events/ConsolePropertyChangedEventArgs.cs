/*
 * Immutable payload naming which console property changed and its new value, published through
 * ConsolePropertyChangedEvent.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ConsolePropertyChangedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// NewValue is stored as object, so its runtime type depends on the Property it
        /// accompanies. Null is accepted.
        /// </summary>
        public ConsolePropertyChangedEventArgs(ConsoleProperty property, object newValue)
        {            
            Property = property;
            NewValue = newValue;
        }

        #endregion Constructors

        #region Properties

        #region Public Properties

        public ConsoleProperty Property
        {
            get;
            private set;
        }

        public object NewValue
        {
            get; 
            private set;
        }    

        #endregion Public Properties

        #endregion Properties
    }
}
