// Stand-in for Xamarin.Essentials (the device's APIs): the main thread is the one of the
// Xamarin.Forms platform stand-in.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            TaskCompletionSource<object> fin = new TaskCompletionSource<object>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    fin.SetResult(null);
                }
                catch (Exception ex)
                {
                    fin.SetException(ex);
                }
            });
            return fin.Task;
        }
    }

    public static class Launcher
    {
        // There is no browser: the address it would open is printed.
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("Launcher: ouverture de " + uri);
            return Task.CompletedTask;
        }
    }
}
