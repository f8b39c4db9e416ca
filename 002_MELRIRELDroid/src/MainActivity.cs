using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MELRIREL.Droid
{
    /// <summary>
    /// The Android head's activity: it starts Xamarin.Forms and loads the app. Here it runs on the
    /// stand-in for the Android platform, until Ctrl+C or for the number of seconds given.
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate()
        {
            base.OnCreate();
            Forms.Init();
            LoadApplication(new App());
        }

        public static void Main(string[] args)
        {
            ManualResetEventSlim arret = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                arret.Set();
            };
            new MainActivity().Creer();
            if (args.Length > 0)
                arret.Wait(TimeSpan.FromSeconds(int.Parse(args[0])));
            else
                arret.Wait();
        }
    }
}
