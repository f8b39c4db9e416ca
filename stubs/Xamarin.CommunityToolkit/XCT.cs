// Stand-in for Xamarin.CommunityToolkit, which no registry serves here: only the member the app
// calls.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        // The real Init only makes sure the toolkit's assembly is loaded; it does nothing else.
        public static void Init()
        {
        }
    }
}
