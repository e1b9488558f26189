/*
 * Keeps a list of observers and passes each notified item to them in registration order; the list
 * is created only on the first registration.
 */
using System.Collections.Generic;

namespace FlashGrow20.CommonTools
{
    public class Subject<T> : ISubject<T>
    {
        private List<IObserver<T>> _observerList;

        public Subject()
        {
        }

        public void RegisterObserver(IObserver<T> obs)
        {
            if (_observerList == null)
            {
                _observerList = new List<IObserver<T>>();
            }

            // Duplicates are not checked, so an observer added twice is notified twice.
            _observerList.Add(obs);
        }

        public void UnregisterObserver(IObserver<T> obs)
        {
            if (_observerList != null)
            {
                // Remove drops only the first matching entry.
                _observerList.Remove(obs);
            }
        }


        public void NotifyObservers(T item)
        {
            if (_observerList != null)
            {
                foreach (var obs in _observerList)
                {
                    // Null entries are skipped.
                    if (obs != null)
                    {
                        obs.Notify(item);
                    }
                }
            }
        }
    }
}
