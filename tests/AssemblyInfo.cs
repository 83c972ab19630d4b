using Xunit;

// The game keeps static state, so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
