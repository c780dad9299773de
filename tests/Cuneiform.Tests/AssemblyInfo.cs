using Xunit;

// The engine is one per process, as the real one is, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
