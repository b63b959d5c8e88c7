// The scripts share static state (HQ, each manager's ins), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
