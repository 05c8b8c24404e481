/*
 * Keeps a small settings object in memory and stores it as UTF-8 bytes of XML from XmlSerializer.
 * Initialize swaps the default object for one read from saved bytes, and CreateCustomData turns
 * the current object back into bytes. SetProperty writes a value as text and raises
 * CustomDataChanged. GetValue reads it back as a bool. Only one key is recognised, and both
 * methods act on the same object, so calls made before Initialize change the default object, which
 * Initialize then replaces.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    
    public class MmcCustomDataService : IMmcCustomDataServiceInternal, IMmcCustomDataService
    {
        /// <summary>
        /// A default object is created here so that CreateCustomData, SetProperty and GetValue work
        /// even when Initialize is never called.
        /// </summary>
        private MscFileData mscFileData = new MscFileData();
        /// <summary>
        /// Set only after deserialization succeeds, so if FromBytes throws, a later Initialize call
        /// is still allowed.
        /// </summary>
        private bool initialized;

        public event EventHandler CustomDataChanged;

        public void SetProperty(MscDataKey propertyName, object value)
        {
            Logger.TraceInfo("Enter MmcCustomDataService.SetProperty");

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The value is stored as its ToString text. For example, true becomes "True", which
            // Convert.ToBoolean in GetValue reads back as true.
            string setValue = value.ToString();

            switch (propertyName)
            {
                case MscDataKey.RalveVanSideBySideDeploymentProperty:
                    this.mscFileData.RalveVanSideBySideDeployment = setValue;
                    break;

                // Unknown keys throw before the event below is raised, so listeners only hear
                // about accepted changes.
                default:
                    {
                        throw new ArgumentException(
                            string.Format(
                                CultureInfo.CurrentUICulture,
                                Properties.Resources.MmcCustomDataService_Error_UnrecognisedProperty,
                                propertyName));
                    }
            }

            // Raised on every accepted call, even when the stored text is the same as before.
            if (this.CustomDataChanged != null)
            {
                this.CustomDataChanged(this, new EventArgs());
            }

            Logger.TraceInfo("Exit MmcCustomDataService.SetProperty");
        }

        public byte[] CreateCustomData()
        {
            return ToBytes(this.mscFileData);
        }

        public void Initialize(byte[] persistenceData)
        {
            if (null == persistenceData)
            {
                throw new ArgumentNullException("persistenceData");
            }

            if (this.initialized)
            {
                throw new InvalidOperationException(
                        Properties.Resources.MmcCustomDataService_Error_AlreadyInitialised);
            }

            this.mscFileData = FromBytes(persistenceData);
            this.initialized = true;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Defensive Server code strongly preferred")]
        public object GetValue(MscDataKey propertyName)
        {
            switch (propertyName)
            {
                case MscDataKey.RalveVanSideBySideDeploymentProperty:
                    {
                        // A null or empty value reads as false. Any other text that is not a
                        // boolean word makes Convert.ToBoolean throw a FormatException.
                        return (!string.IsNullOrEmpty(this.mscFileData.RalveVanSideBySideDeployment)
                                && Convert.ToBoolean(this.mscFileData.RalveVanSideBySideDeployment));
                    }
            }

            // Unlike SetProperty, an unrecognised key does not throw here; it returns null.
            return null;
        }

        private static MscFileData FromBytes(byte[] data)
        {
            Logger.TraceInfo("Enter MscFileData.FromBytes");

            if (null == data)
            {
                throw new ArgumentNullException("data");
            }

            // Decoded as UTF-8 to match ToBytes. The whole XML text is then written to the trace
            // log.
            String mdsi = Encoding.UTF8.GetString(data);

            Logger.TraceInfo("Decoded Xml information ready to deserialize\n{0}", mdsi);

            MscFileData mscFileData;
            using (StringReader sr = new StringReader(mdsi))
            {
                XmlSerializer sz = new XmlSerializer(typeof(MscFileData));
                mscFileData = (MscFileData)sz.Deserialize(sr);

            }

            Logger.TraceInfo("Exit MscFileData.FromBytes");

            return mscFileData;
        }

        private static byte[] ToBytes(MscFileData instance)
        {
            Logger.TraceInfo("Enter MscFileData.ToBytes");

            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            byte[] data;
            // The object is serialized to text first and then encoded as UTF-8. This mirrors
            // FromBytes, which decodes UTF-8 and reads through a StringReader, so the two must
            // change together.
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(MscFileData));
                xmlSerializer.Serialize(sw, instance);
                String xml = sw.ToString();

                Logger.TraceInfo("Serialized Xml information ready to encode\n{0}", xml);
                data = Encoding.UTF8.GetBytes(xml);
            }

            Logger.TraceInfo("Exit MscFileData.ToBytes");

            return data;
        }
    }
}
