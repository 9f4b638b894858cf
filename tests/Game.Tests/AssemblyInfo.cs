// Engine state is global: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
