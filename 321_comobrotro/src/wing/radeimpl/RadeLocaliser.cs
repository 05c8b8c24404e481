/*
 * Supplies log and error texts from the RadeImplResources resources. The two farm-specific methods
 * format the farm name into the resource string and substitute "?" when the name is null.
 */
using Private.Properties;
using System;

namespace com.obrotro.wing.radeimpl
{
    public static class RadeLocaliser
    {
        public static String GetInvalidFarmConfigMessage(String farmName)
        {
            // If the resource text has no {0} placeholder, the farm name is ignored. If the text
            // refers to a higher index, String.Format throws FormatException.
            return String.Format(RadeImplResources.RadeService_Config_Log_InvalidFarmConfig, farmName ?? "?");
        }

        public static String GetAllXmlServicesFailedMessage(String farmName)
        {
            return String.Format(RadeImplResources.RadeService_XMLService_Log_AllXMLServicesFailed, farmName ?? "?");
        }

        public static String GetXmlServiceFailedMessage()
        {
            return RadeImplResources.RadeService_XMLService_Log_XmlServiceFailed;
        }

        public static String GetNoFarmsConfiguredMessage()
        {
            return RadeImplResources.RadeBuilder_Config_Log_NoFarms;
        }

        public static String GetNoValidationRulesFileMessage()
        {
            return RadeImplResources.RadeService_Config_Log_NoValidationRulesFile;
        }

        public static String GetInvalidValidationRuleMessage()
        {
            return RadeImplResources.RadeService_Config_Log_InvalidValidationRule;
        }
    }
}
