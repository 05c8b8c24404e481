/*
 * Lists the kinds of value that data masking can replace, each tagged with a short
 * DescriptionAttribute label.
 */
using System.ComponentModel;

namespace ScoutUtil.Utils.DataMasking.Replacers
{
    /// <summary>
    /// Types of replacer to de-identity the String
    /// </summary>
    public enum ReplacerTypes
    {
        /// <summary>
        /// Members have no explicit values, so they are numbered from 0 in declaration order, and
        /// reordering changes each member's number.
        /// </summary>
        [DescriptionAttribute("Username")]
        UserNameReplacer,
        [DescriptionAttribute("WorkGroup")]
        WorkGroupReplacer,
        [DescriptionAttribute("Domain")]
        DomainReplacer,
        [DescriptionAttribute("Server")]
        ServerReplacer,
        [DescriptionAttribute("IPAddress")]
        IPAddressReplacer,
        [DescriptionAttribute("Catalog")]
        CatalogReplacer,
        [DescriptionAttribute("DeliveryGroup")]
        DeliveryGroupReplacer,
        [DescriptionAttribute("Hypervisor")]
        HypervisorReplacer,
        [DescriptionAttribute("Application")]
        ApplicationReplacer,
        [DescriptionAttribute("Sid")]
        SidReplacer,
        [DescriptionAttribute("Hid")]
        HidReplacer
    }
}
