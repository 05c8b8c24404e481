/*
 * String identifiers for self-service account management tasks: task selection, account unlock,
 * password reset and enrollment.
 */
namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories
{
    public static class SelfServiceAccountManagementTasks
    {
        public const string SelectTask = "selectTask";
        public const string UnlockAccountTask = "unlockAccount";
        public const string ResetPasswordTask = "resetPassword";
        public const string EnrollTask = "enrollment";
    }
}
