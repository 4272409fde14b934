// The app's services live in one static container (XLabs Resolver) and the web API address in the process
// environment, as on a device: tests that set them run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
