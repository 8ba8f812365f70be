using Xunit;

// The app keeps its state in statics (the signed-in user, the Forms application, the stand-ins' stores),
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
