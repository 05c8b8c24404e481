/*
 * Describes a client device by its identifier, its client name, the address detected for the
 * request, an address the client supplied itself, and its display size. The DeviceId and
 * ClientName setters throw DeviceInfoException for names that MPSClientNames.isValid rejects.
 * recover checks names the same way but returns false instead of throwing. persist and recover map
 * the state to a dictionary of strings, storing each address with its type and the display as an
 * AppDisplaySize string. ToString reuses persist, and getAddress picks between the supplied and
 * detected addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using PublicAPI.WingAPI;
using System.Net;

namespace com.obrotro.wing.facadesupport
{
    public sealed class DeviceInfoImpl : DeviceInfo
    {
        private static readonly String DETECTEDADDR_NAME = "DetectedAddr";
        private static readonly String DETECTEDADDRTYPE_NAME = "DetectedAddrType";
        private static readonly String SUPPLIEDADDR_NAME = "SuppliedAddr";
        private static readonly String SUPPLIEDADDRTYPE_NAME = "SuppliedAddrType";
        private static readonly String CLIENTNAME_NAME = "ClientName";
        private static readonly String DEVICEID_NAME = "DeviceId";
        private static readonly String DISPLAYSIZE_NAME = "DispSize";

        /**
         * Constructor.
         * 
         * Various defaults are set here (but can be overridden by callers).
         */

        String deviceId = DeviceInfoConst.DEFAULT_NAME;
        /// <summary>
        /// Both fields start as DeviceInfoConst.DEFAULT_NAME through field initialisers, which do
        /// not pass through the setters' validation.
        /// </summary>
        String clientName = DeviceInfoConst.DEFAULT_NAME;

        public DeviceInfoImpl()
        {
            // Default display of 1024x768, kept unless a caller or recover replaces it.
            DisplayWidth = 1024;
            DisplayHeight = 768;
        }

        #region DeviceInfo Members

        public String DeviceId
        {
            get
            {
                return deviceId;
            }
            set
            {
                // The exception carries the rejected value, the other current name, and the
                // detected address or "" when none is set.
                if (!MPSClientNames.isValid(value))
                {
                    throw new DeviceInfoException()
                    {
                        DeviceId = value,
                        ClientName = this.clientName,
                        SourceIPAddress = DetectedAddress == null ? "" : DetectedAddress.ToString()
                    };
                }
                deviceId = value;
            }
        }

        /// <summary>
        /// Not persisted, recovered or copied.
        /// </summary>
        public bool NeedRandomId { get; set; }

        public String ClientName
        {
            get
            {
                return clientName;
            }
            set
            {
                if (!MPSClientNames.isValid(value))
                {
                    throw new DeviceInfoException()
                    {
                        DeviceId = DeviceId,
                        ClientName = value,
                        SourceIPAddress = DetectedAddress == null ? "" : DetectedAddress.ToString()

                    };
                }
                clientName = value;
            }
        }

        public Address DetectedAddress
        {
            get;
            set;
        }

        public void setDetectedAddress(String value)
        {
            if (value != null)
            {
                if (value == "127.0.0.1" || 
                    value == "::1" ||
                    value == "0:0:0:0:0:0:0:1")
                {
                    // This can happen with the IISISAPI as it overrides X-Forwarded-For for local requests
                    IPAddress[] addrlist = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                    // Taking the first item in the list, most likely to be a valid IPv4 address
                    value = addrlist[0].ToString();
                }

                DetectedAddress = new Address(value);
            }
            else
            {
                DetectedAddress = null;
            }
        }

        public Address SuppliedAddress
        {
            get;
            set;
        }

        public void setSuppliedAddress(String value)
        {
            this.SuppliedAddress = value != null ? new Address(value) : null;
        }

        /// <summary>
        /// Returns the supplied address only when trustClient is true and one has been set.
        /// Otherwise it returns the detected address, which may itself be null.
        /// </summary>
        public Address getAddress(bool trustClient)
        {
            Address returnAddress = (trustClient && (SuppliedAddress != null)) ? SuppliedAddress : DetectedAddress;
            return returnAddress;
        }

        public long DisplayWidth
        {
            get;
            set;
        }

        public long DisplayHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Return a copy of this DeviceInfo
        /// </summary>
        /// <returns>DeviceInfo Copy</returns>
        public DeviceInfo Copy()
        {
            // The new instance starts with the default names and 1024x768 and then takes this
            // object's values. Assigning the names runs the setters' validation again, and
            // addresses are duplicated through Address.Copy.
            DeviceInfoImpl copy = new DeviceInfoImpl();

            copy.ClientName = clientName;
            copy.DetectedAddress = DetectedAddress == null ? null : DetectedAddress.Copy();
            copy.DeviceId = DeviceId;
            copy.DisplayHeight = DisplayHeight;
            copy.DisplayWidth = DisplayWidth;
            copy.SuppliedAddress = SuppliedAddress == null ? null : SuppliedAddress.Copy();

            return copy;
        }
        #endregion DeviceInfo Members

        #region IPersistables Members

        public void persist(Dictionary<string, Object> dest)
        {
            dest[CLIENTNAME_NAME] = clientName;
            dest[DEVICEID_NAME] = deviceId;
            // Address keys are written only for non-null addresses, and recover reads a missing
            // key as a null address.
            if (DetectedAddress != null)
            {
                dest[DETECTEDADDR_NAME] = DetectedAddress.ToString();
                dest[DETECTEDADDRTYPE_NAME] = DetectedAddress.getType().ToString();
            }
            if (SuppliedAddress != null)
            {
                dest[SUPPLIEDADDR_NAME] = SuppliedAddress.ToString();
                dest[SUPPLIEDADDRTYPE_NAME] = SuppliedAddress.getType().ToString();
            }
            // Width and height are packed into one AppDisplaySize string. recover requires that
            // string to parse back as a pixel size.
            dest[DISPLAYSIZE_NAME] = AppDisplaySize.fromPixels(DisplayWidth, DisplayHeight).ToString();
        }

        /// <summary>
        /// Returns null both for a missing key and for a value that is not a string.
        /// </summary>
        private static String GetStringOrNull(Dictionary<string, object> dict, string key)
        {
            Object obj;

            bool found = dict.TryGetValue(key, out obj);

            if (!found || !(obj is String))
            {
                return null;
            }
            return (String)obj;
        }

        public override string ToString()
        {
            var dict = new Dictionary<string, object>();
            persist(dict);
            // Joins the persisted pairs as key=value, separated by "; ", in the dictionary's
            // enumeration order. With no addresses set, only ClientName, DeviceId and DispSize
            // appear.
            return String.Join("; ", dict.Select(x => x.Key + "=" + x.Value).ToArray());
        }

        /// <summary>
        /// Validates everything into locals before assigning, so a false return leaves the object
        /// unchanged. An invalid name returns false instead of throwing. The address type string is
        /// passed to AddressType.fromString even when its key is absent.
        /// </summary>
        public bool recover(Dictionary<string, Object> src)
        {
            String tempClientName = GetStringOrNull(src, CLIENTNAME_NAME);
            if (!MPSClientNames.isValid(tempClientName))
            {
                return false;
            }

            String tempDevId = GetStringOrNull(src, DEVICEID_NAME);
            if (!MPSClientNames.isValid(tempDevId))
            {
                return false;
            }

            Address detectedAddr = null;
            Address suppliedAddr = null;

            String data = GetStringOrNull(src, DETECTEDADDR_NAME);
            if (data != null)
            {
                String typeStr = GetStringOrNull(src, DETECTEDADDRTYPE_NAME);
                detectedAddr = new Address(data, AddressType.fromString(typeStr));
            }

            data = GetStringOrNull(src, SUPPLIEDADDR_NAME);
            if (data != null)
            {
                String typeStr = GetStringOrNull(src, SUPPLIEDADDRTYPE_NAME);
                suppliedAddr = new Address(data, AddressType.fromString(typeStr));
            }

            AppDisplaySize dispSize = AppDisplaySize.fromString(GetStringOrNull(src, DISPLAYSIZE_NAME));
            // A display size that is missing, cannot be parsed or is not in pixels fails the whole
            // recover.
            if (dispSize == null || !dispSize.isPixels())
            {
                return false;
            }

            // Assigns the fields directly, without the setters, because both names were already
            // checked above.
            clientName = tempClientName;
            deviceId = tempDevId;
            DetectedAddress = detectedAddr;
            SuppliedAddress = suppliedAddr;
            DisplayWidth = dispSize.getWidth();
            DisplayHeight = dispSize.getHeight();
            return true;
        }

        #endregion IPersistables Members
    }

}
