// Stand-in for the Android platform of Xamarin.Forms: its start.
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init()
        {
            Device.PlatformServices = new ServicesPlateforme();
            Device.Info = new InfoAppareil();
            DependencyService.Register<ISystemResourcesProvider, RessourcesSysteme>();
        }
    }
}
