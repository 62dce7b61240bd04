using Xunit;

// Every test loads its level into the one engine scene, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
