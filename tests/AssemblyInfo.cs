// The engine stand-in keeps one world (objects, frame loop, PlayerPrefs): its tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
