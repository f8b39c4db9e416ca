// Stand-in for the Android platform of Xamarin.Forms: the services that Xamarin.Forms asks of the
// platform. There is no device and no renderer; what the app never reaches is not implemented.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class ServicesPlateforme : IPlatformServices
    {
        static readonly List<Timer> minuteurs = new List<Timer>();

        public bool IsInvokeRequired => !FilPrincipal.Instance.EstCourant;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            FilPrincipal.Instance.Post(_ => action(), null);
        }

        // Calls back on the main thread at each interval until the callback returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer minuteur = null;
            minuteur = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    ArreterMinuteur(minuteur);
            }));
            lock (minuteurs)
                minuteurs.Add(minuteur);
            minuteur.Change(interval, interval);
        }

        static void ArreterMinuteur(Timer minuteur)
        {
            lock (minuteurs)
                minuteurs.Remove(minuteur);
            minuteur.Dispose();
        }

        // The timers of an app that is replaced end with it, as with the process on a device.
        internal static void ArreterMinuteurs()
        {
            lock (minuteurs)
            {
                minuteurs.ForEach(m => m.Dispose());
                minuteurs.Clear();
            }
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// A fixed 100 by 40 size is returned for any view and constraint, whereas Xamarin.Forms on
        /// Android measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(100, 40));
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// These members throw NotImplementedException, whereas Xamarin.Forms on Android implements
        /// each of them.
        /// </summary>
        public Ticker CreateTicker() => throw new NotImplementedException();
        public string GetHash(string input) => throw new NotImplementedException();
        public string GetMD5Hash(string input) => throw new NotImplementedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotImplementedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotImplementedException();
        public void OpenUriAction(Uri uri) => throw new NotImplementedException();
        public void QuitApplication() => throw new NotImplementedException();
    }

    /// <summary>
    /// Screen metrics are fixed values here, whereas the real platform reads them from the device
    /// display.
    /// </summary>
    class InfoAppareil : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class RessourcesSysteme : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary is returned, whereas the Android platform fills in system styles.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
