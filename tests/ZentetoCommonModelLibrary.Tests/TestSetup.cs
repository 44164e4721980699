using Xunit;

// The library keeps process-wide singletons (the logged-in user, the task and warning managers);
// the tests run one after another so that one test's login does not change another's view.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
