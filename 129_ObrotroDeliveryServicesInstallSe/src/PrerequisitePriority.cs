/*
 * Three prerequisite priority levels, with High as 0 and Low as 2.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public enum PrerequisitePriority
    {
        High,
        Medium,
        Low
    }
}
