/*
 * Pairs a group's Sid with its Name.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class GroupDto
    {
        public string Sid { get; set; }
        public string Name { get; set; }    
    }
}
