// Stands in for the undelivered shared logging assembly: the attributes that mark a class of
// event-id constants and name the category of a category-id field.
namespace Obrotro.DeliveryServices.Logging.Attributes
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LoggingConstantsClassAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LoggingCategoryAttribute : Attribute
    {
        public LoggingCategoryAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
