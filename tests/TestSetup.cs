using Xunit;

// The stand-in engine and the game keep their state in statics, as Unity does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
