using Xunit;

// The app keeps its state in statics (container, settings, Forms' Application.Current): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
