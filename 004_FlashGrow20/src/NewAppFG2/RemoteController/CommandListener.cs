using System;
using System.Collections.Generic;

namespace NewAppFG2.RemoteController
{
    /// <summary>
    /// A source of remote commands: each message received is handed to the observers (OnNext),
    /// which read it from LastReceivedMessage.
    /// </summary>
    public abstract class CommandListener : IObservable<CommandListener>
    {
        readonly List<IObserver<CommandListener>> observers = new List<IObserver<CommandListener>>();

        public string LastReceivedMessage { get; private set; }

        public IDisposable Subscribe(IObserver<CommandListener> observer)
        {
            lock (observers)
                observers.Add(observer);
            // Disposing the returned object removes the observer. A second Dispose removes nothing
            // more.
            return new Subscription(() => { lock (observers) observers.Remove(observer); });
        }

        protected void Received(string message)
        {
            // Set before the observers run, because OnNext receives only the listener, and the
            // observers read the message from here.
            LastReceivedMessage = message;
            IObserver<CommandListener>[] current;
            lock (observers)
                current = observers.ToArray();
            foreach (IObserver<CommandListener> observer in current)
                observer.OnNext(this);
        }

        class Subscription : IDisposable
        {
            readonly Action unsubscribe;
            public Subscription(Action unsubscribe) { this.unsubscribe = unsubscribe; }
            public void Dispose() { unsubscribe(); }
        }
    }
}
