namespace Obrotro.StoreFront.Cloud.Authorization.Validators
{
    using System;
    using System.Management.Automation;


    /// <summary>
    /// Validates that a value is a Base64 encoded string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ValidateBase64ValueAttribute : ValidateArgumentsAttribute
    {
        /// <summary>
        /// Validates the specified argument object.
        /// </summary>
        /// <param name="arguments">The argument object to validate.</param>
        /// <param name="engineIntrinsics">The engine intrinsics.</param>
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            //// Allow nulls to be handled upstream by the Null check at the cmdlet level
            var argument = (string)arguments;

            try
            {
                // Only the ability to decode is checked; the decoded bytes are not used, and their
                // length is not checked.
                var decodedBytes = Convert.FromBase64String(argument);
            }
            catch (Exception ex)
            {
                throw new PSArgumentOutOfRangeException("Value must a valid Base64 encoded string", ex);
            }
        }
    }
}
