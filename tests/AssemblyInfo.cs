// The engine stand-in's frame loop and the game's singletons are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
