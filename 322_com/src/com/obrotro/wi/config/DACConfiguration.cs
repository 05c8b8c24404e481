/*
 * Holds desktop choice and embedded smart card single sign-on settings, each read and written
 * through a getter and setter pair.
 */
namespace com.obrotro.wi.config
{
    public class DACConfiguration
    {
        /// <summary>
        /// PIN timeout, 20 unless set; the setter accepts only values above zero.
        /// </summary>
        int embeddedSmartCardSSOPinTimeout = 20;
        private bool multipleDesktopChoice;
        private bool embeddedSmartCardSSO;

        public void setMultipleDesktopChoice(bool useChoiceList)
        {
            this.multipleDesktopChoice = useChoiceList;
        }

        public bool getMultipleDesktopChoice()
        {
            return this.multipleDesktopChoice;
        }

        public void setEmbeddedSmartCardSSO(bool useControl)
        {
            this.embeddedSmartCardSSO = useControl;
        }

        public bool getEmbeddedSmartCardSSO()
        {
            return this.embeddedSmartCardSSO;
        }

        public void setEmbeddedSmartCardSSOPinTimeout(int secs)
        {
            // Zero and negative timeouts are rejected, so the stored value always stays positive.
            if (secs <= 0)
            {
                throw new System.ArgumentException("Embedded SSO PIN timeout must be a positive value");
            }

            this.embeddedSmartCardSSOPinTimeout = secs;
        }

        public int getEmbeddedSmartCardSSOPinTimeout()
        {
            return this.embeddedSmartCardSSOPinTimeout;
        }
    }
}
