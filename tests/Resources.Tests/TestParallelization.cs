using Xunit;

// Several of these tests set process-wide state (HttpContextBaseUtilities.CachedContext, the Windsor service locator):
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
