using Xunit;

// The engine and the LMS keep process-wide state (settings, integration, databases): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
