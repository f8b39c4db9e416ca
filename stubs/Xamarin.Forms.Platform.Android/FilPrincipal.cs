// Stand-in for the Android platform of Xamarin.Forms: the app's main (UI) thread. What is posted
// to it runs there in order, and awaits made on it come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class FilPrincipal : SynchronizationContext
    {
        public static FilPrincipal Instance { get; } = new FilPrincipal();

        readonly BlockingCollection<Action> file = new BlockingCollection<Action>();
        readonly Thread fil;

        // What crashed on the main thread (an async void handler that threw, for instance).
        public ConcurrentQueue<Exception> Erreurs { get; } = new ConcurrentQueue<Exception>();

        FilPrincipal()
        {
            fil = new Thread(Boucle) { IsBackground = true, Name = "main" };
            fil.Start();
        }

        public bool EstCourant => Thread.CurrentThread == fil;

        void Boucle()
        {
            SetSynchronizationContext(this);
            foreach (Action action in file.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The exception is logged and kept, and the loop goes on, whereas on Android
                    // an unhandled exception on the main thread ends the app.
                    Console.WriteLine("Exception non gérée sur le fil principal: " + ex);
                    Erreurs.Enqueue(ex);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            file.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (EstCourant)
                d(state);
            else
                Executer(() => d(state)).Wait();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public Task Executer(Action action)
        {
            return Executer<object>(() => { action(); return null; });
        }

        public Task<T> Executer<T>(Func<T> fonction)
        {
            TaskCompletionSource<T> fin = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            file.Add(() =>
            {
                try
                {
                    fin.SetResult(fonction());
                }
                catch (Exception ex)
                {
                    fin.SetException(ex);
                }
            });
            return fin.Task;
        }
    }
}
