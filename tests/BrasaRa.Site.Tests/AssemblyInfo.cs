using Xunit;

// The data layer's connection string is one static setting: tests that use the database run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
