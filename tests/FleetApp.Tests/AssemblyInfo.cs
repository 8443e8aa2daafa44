using Xunit;

// Test classes run one at a time: the SDK's headers, Xamarin.Forms and the App keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
