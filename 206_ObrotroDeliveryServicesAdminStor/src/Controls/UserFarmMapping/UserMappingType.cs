/*
 * Chooses whether a user mapping covers everyone or specific groups.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    public enum UserMappingType
    {
        IsForEveryone,
        SpecificGroups
    }
}
