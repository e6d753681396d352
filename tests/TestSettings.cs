using Xunit;

// The parts keep process-wide state (singletons, the adb port, the registry folder): run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
