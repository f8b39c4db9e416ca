// Stand-in for Mono.Android (the Android runtime of Xamarin), which this machine does not have:
// only the member that the head's Resource.designer.cs calls.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // There are no Android resources to renumber here.
        public static void UpdateIdValues()
        {
        }
    }
}
