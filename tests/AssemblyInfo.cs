using Xunit;

// The parts keep static state (the engine stand-in's scene, the touch client), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
