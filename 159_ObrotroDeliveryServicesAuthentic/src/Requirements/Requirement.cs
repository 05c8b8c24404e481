namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements
{
    /// <summary>
    /// Defines a set of elements describing a prompt for credentiasl, containing multiple fields for
    /// requirement responses.
    /// </summary>
    public static class Requirement
    {
        /// <summary>
        /// The start of the list of requirements element.
        /// </summary>
        public static readonly string RequirementStart = @"      <Requirement>";

        /// <summary>
        /// The end of the list of requirements element.
        /// </summary>
        public static readonly string RequirementEnd = @"      </Requirement>";
    }
}
