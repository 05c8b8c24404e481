/*
 * Lists the failure kinds that XmlModifierException carries. Its Message property maps each kind
 * to its own resource format string and uses a fallback text for any value not listed here.
 */
namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public enum XmlModifierError
    {
        XmlLoadFailedErrorKey,
        XmlSaveFailedErrorKey,
        UnrecognisedElementErrorKey,
        MissingAttributeErrorKey,
        InvalidAttributeValueErrorKey,
        NoElementIdentifiedErrorKey,
        ElementAlreadyExistsErrorKey,
        BeforeAndAfterSpecifiedErrorKey,
        UnableToAddElementErrorKey,
        NoRelativeElementIdentifiedErrorKey,
        UnexpectedAttributeErrorKey,
        NoSuchAttributeErrorKey,
        UnableToSetAttributeErrorKey,
        UnableToRemoveAttributeErrorKey,
        InstructionContainsChildElementsErrorKey,
        InstructionContainsMultipleChildElementsErrorKey
    }
}
