using Xunit;

// The dialogs and the static managers are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
