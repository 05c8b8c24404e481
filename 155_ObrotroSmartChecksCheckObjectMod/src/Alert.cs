/*
 * Represents one alert as a property-backed object: an identifier that may not be Guid.Empty, an
 * optional data payload and an optional result string. Each value lives in a typed container that
 * the constructor registers under a fixed key. The public properties read and write through those
 * containers, so every assignment also reaches the store that registration attaches.
 */
using System;


namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class Alert : Entity
    {
        private const string PROPERTY_NAME_ALRTID = "alrtId";
        private const string PROPERTY_NAME_DATA = "data";
        private const string PROPERTY_NAME_RESULT = "result";

        private readonly GuidPropertyContainer mAlertIdPropertyContainer;
        private readonly DataPropertyContainer mDataPropertyContainer;
        private readonly NonWhiteSpaceStringPropertyContainer mResultPropertyContainer;

        public Guid AlertId
        {
            get
            {
                return mAlertIdPropertyContainer.Value.Value;
            }
            private set
            {
                // Guid.Empty is rejected here. Because the constructor routes its argument through
                // this setter, no Alert can end up holding an empty id.
                if (default(Guid) == value)
                {
                    throw new ArgumentException("Value cannot be default(Guid)", "value");
                }
                mAlertIdPropertyContainer.Value = value;
            }
        }

        public object Data
        {
            get
            {
                return mDataPropertyContainer.Value;
            }
            set
            {
                mDataPropertyContainer.Value = value;
            }
        }

        public string Result
        {
            get
            {
                return mResultPropertyContainer.Value;
            }
            set
            {
                mResultPropertyContainer.Value = value;
            }
        }


        public Alert(Guid alertId)
        {

            // Containers are registered before AlertId is assigned below, because that assignment
            // writes through the container. The id container is registered as read-only.
            AddProperty(PROPERTY_NAME_ALRTID, mAlertIdPropertyContainer = new GuidPropertyContainer(), isReadonly: true);
            AddProperty(PROPERTY_NAME_DATA, mDataPropertyContainer = new DataPropertyContainer());
            AddProperty(PROPERTY_NAME_RESULT, mResultPropertyContainer = new NonWhiteSpaceStringPropertyContainer());

            AlertId = alertId;
        }

    }
}
