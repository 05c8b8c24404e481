/*
 * Checks each string value in an XmlMessage against a regular expression keyed by its element tag,
 * walking nested collections recursively through an XmlEnumeration. The walk stops at the first
 * failure, which is traced with password values masked. A message is valid only if every non-empty
 * string element passes.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using com.obrotro.xml.rt.enumeration;
using com.obrotro.xml.rt.enumeration.impl;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using System.Text.RegularExpressions;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class XmlMessageRegexValidator : XmlMessageValidator
    {
        private readonly Dictionary<string, Regex> validationRules;

        public XmlMessageRegexValidator(Dictionary<string, Regex> validationRules)
        {
            this.validationRules = validationRules;
        }

        public bool isValid(XmlMessage request)
        {
            XmlEnumeration xmlEnum = new XMessageEnumeration(request);

            return validateMessage(xmlEnum);
        }

        private bool validateMessage(XmlEnumeration xmlEnum)
        {
            bool match = true;
            try
            {
                // The match condition ends the walk at the first failing element, including one
                // found inside a nested collection.
                while (match && xmlEnum.hasMoreElements())
                {
                    XmlElement element = xmlEnum.getNextElement();

                    // Empty string elements are not checked, and elements that are neither strings
                    // nor collections are skipped.
                    if (element.isString() && !element.isEmpty())
                    {
                        match = validateItem(element.getTag(), element.stringValue());
                    }
                    else if (element.isCollection())
                    {
                        match = validateMessage(element.getEnumeration());
                    }
                }
            }
            catch (XmlEnumerationException e)
            {
                match = false;
                // An enumeration failure has no tag or value, so both are traced as empty strings.
                traceError("message enumeration failed, " + e.Message, "", "");
            }

            return match;
        }

        private bool validateItem(string tag, string stringValue)
        {
            bool match = true;

            // Tags without a rule fail, so the rule set must list every tag that can carry a
            // non-empty value.
            if (validationRules.ContainsKey(tag))
            {
                if (!validationRules[tag].IsMatch(stringValue))
                {
                    match = false;
                    traceError("element failed to match rule", tag, stringValue);
                }
            }
            else
            {
                match = false;
                traceError("element not defined in rule set", tag, stringValue);
            }

            return match;
        }

        private static void traceError(string reason, string tag, string stringValue)
        {
            // Any tag containing "Password" in any case, such as "NewPassword", has its value
            // replaced by "***" before tracing.
            if (tag != null && tag.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                stringValue = "***";
            }
            WingTraceHelper.RadeValidation.WriteError("Validation failed, reason: {0}; element: {1}; value: {2}", reason, tag, stringValue);
        }
    }
}
