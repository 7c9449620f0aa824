// The engine (and its stand-in) keeps one set of handles for the process: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
