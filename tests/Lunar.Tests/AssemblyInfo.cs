using Xunit;

// The engine keeps static state (time, singletons, the host loop): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
