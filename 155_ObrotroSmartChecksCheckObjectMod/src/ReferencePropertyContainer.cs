/*
 * Stores an entity's numeric Ref; the raw form is the same integer, unchanged.
 */
namespace Obrotro.SmartChecks.CheckObjectModel
{
    internal class ReferencePropertyContainer : CISObject.PropertyContainer<int>
    {
        protected override 
        object ValidateAndConvertToRawValue(ref int value)
        {
            return value;
        }

        protected override 
        int ValidateAndConvertToValue(object value)
        {
            throw new System.NotImplementedException();
        }
    }
}
