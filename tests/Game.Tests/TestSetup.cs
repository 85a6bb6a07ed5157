using Xunit;

// The engine stand-in's world (live objects, clock, scenes) is static, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
