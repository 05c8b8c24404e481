/*
 * Outcomes an upgrade step can report for a store, from lookup and configuration through
 * connection and migration.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    public enum UpgradeResult
    {
        CouldNotFindStore,
        AlreadyMigrated,
        NoConnectionStringFound,
        NoProviderNameFound,

        Migrated,
        Failure,
        CouldNotConnectToDatabase
    }
}
