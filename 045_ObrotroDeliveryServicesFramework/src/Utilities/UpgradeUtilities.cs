/*
 * Rewrites assembly version numbers inside an XML configuration document. ReversionConfigFile
 * reduces the requested version to Major.Minor.0.0 and walks the document's top-level elements.
 * ParseNodes then recurses through their descendants. In every attribute value whose text matches
 * one of three assembly-name patterns, followed by ", Version=" and a four-part number, the old
 * version text is replaced with the new one. The document is changed in place and the same
 * instance is returned.
 */
#region

using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml;

#endregion

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    public static class UpgradeUtilities
    {
        /// <summary>
        ///     Rex Pattern to match DS and DA assembly names
        /// </summary>
        static string obrotroDeliveryServicerx = @"Obrotro\.DeliveryServices\.(\w*\.)*(\w*), Version=\d{1,2}\.\d{1,2}\.\d{1,2}\.\d{1,4}";

        /// <summary>
        /// The first three version parts allow one or two digits and the last allows one to four,
        /// so for example "Version=10.5.0.1234" matches while a three-digit major does not.
        /// </summary>
        static string obrotroDesktopAppliancerx =
            @"Obrotro\.DesktopAppliance\.(\w*\.)*(\w*), Version=\d{1,2}\.\d{1,2}\.\d{1,2}\.\d{1,4}";

        static string obrotroWebrx =
            @"Obrotro\.Web\.(\w*\.)*(\w*), Version=\d{1,2}\.\d{1,2}\.\d{1,2}\.\d{1,4}";

        /// <summary>
        ///     Recursively Parses each element Node and matches attribute values with the pattern defined in Rex
        ///     If match is found update the attribute value with the new Version
        /// </summary>
        /// <param name="parentNode"> </param>
        /// <param name="newVersion"> </param>
        private static void ParseNodes(XmlNode parentNode, Version newVersion)
        {
            foreach (XmlNode element in parentNode.ChildNodes)
            {
                // Comments, text and other non-element nodes are skipped, along with anything
                // beneath them.
                if (element.NodeType == XmlNodeType.Element)
                {
                    if (element.HasChildNodes)
                    {
                        // Children are processed before this element's own attributes, and
                        // elements without children still have their attributes checked.
                        ParseNodes(element, newVersion);
                    }
                    if (element.Attributes != null && element.Attributes.Count != 0)
                    {
                        foreach (XmlAttribute attr in element.Attributes)
                        {
                            var matchObrotroDS = Regex.Match(attr.Value, obrotroDeliveryServicerx);
                            
                            // The three patterns are tried in turn, and the other two are checked
                            // only when this first pattern does not match.
                            if (matchObrotroDS.Success)
                            {
                                string matchString = matchObrotroDS.Value;
                                attr.Value = attr.Value.Replace(matchString.Substring(matchString.IndexOf("=") + 1),
                                    newVersion.ToString());
                            }
                            else
                            {
                                var matchObrotroDesktopAppliance = Regex.Match(attr.Value, obrotroDesktopAppliancerx);
                                if (matchObrotroDesktopAppliance.Success)
                                {
                                    string matchString = matchObrotroDesktopAppliance.Value;
                                    attr.Value = attr.Value.Replace(
                                        matchString.Substring(matchString.IndexOf("=") + 1), newVersion.ToString());
                                }

                                // This check runs on the value after the previous replacement, so
                                // an attribute can be updated by both patterns.
                                var matchObrotroWeb = Regex.Match(attr.Value, obrotroWebrx);
                                if (matchObrotroWeb.Success)
                                {
                                    string matchString = matchObrotroWeb.Value;
                                    attr.Value = attr.Value.Replace(matchString.Substring(matchString.IndexOf("=") + 1),
                                        newVersion.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Updated config file with new assembly version and Returns the revised config file
        /// </summary>
        /// <param name="newVersion"></param>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public static XmlDocument ReversionConfigFile(Version newVersion, XmlDocument configFile)
        {
            Trace.WriteLine(string.Format("[UpgradeUtilities::ReversionConfigFile] {0}", newVersion));
            var revisedVersion = new Version(newVersion.Major, newVersion.Minor, 0, 0);

            // Only element children of the document are walked, and ParseNodes looks at their
            // descendants, so the root element's own attributes are not examined.
            foreach (XmlNode node in configFile.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.HasChildNodes)
                {
                    ParseNodes(node, revisedVersion);
                }
            }
            
            return configFile;
        }
    }
}
