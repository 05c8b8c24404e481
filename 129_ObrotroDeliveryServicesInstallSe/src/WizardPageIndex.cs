/*
 * Wizard pages from edition choice through finish, then a failure page, valued 0 to 8.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public enum WizardPageIndex
    {
        EditionPage,
        EulaPage,
        RolePage,
        SubcomponentsPage,
        RequirementsPage,
        SummaryPage,
        DoWorkPage,
        FinishPage,
        FailedPage
    }
}
