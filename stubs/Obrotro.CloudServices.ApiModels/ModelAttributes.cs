// Stand-in for the model attributes of the cloud services' Obrotro.CloudServices.ApiModels assembly
// (not in the repository), written from the Identity API models that carry them.
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    /// <summary>
    /// Marks a string property whose bound value the receiving service cleans before use; the
    /// models only carry the mark.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class SanitizeAttribute : Attribute
    {
    }
}

namespace Obrotro.CloudServices.ApiModels.Validation
{
    /// <summary>
    /// Validates that a string property holds a short value (null allowed): at most
    /// MaximumShortLength characters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ShortStringAttribute : StringLengthAttribute
    {
        public const int MaximumShortLength = 256;

        public ShortStringAttribute() : base(MaximumShortLength)
        {
        }
    }
}
