// Stand-in for Xamarin.Essentials (the device's APIs). The served package's netstandard build
// throws for each of these members, since every platform implements them; this one replaces it.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        // Internet by default; a test sets None to cut the network.
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    // The app only names it in "using static".
    public static class Permissions
    {
    }
}
