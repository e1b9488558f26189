using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NewAppFG2
{
    /// <summary>
    /// Mono's data binding does not listen to INotifyPropertyChanged: a bound control follows its
    /// source only through an event named after the property plus "Changed". A class marked with
    /// this provider gets such an event for each of its properties, raised when PropertyChanged
    /// names the property, so its bound controls follow it as they do on the .NET Framework.
    /// </summary>
    public class PropertyChangedDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// The parent is object's default provider, so everything except the added events comes
        /// from ordinary reflection.
        /// </summary>
        public PropertyChangedDescriptionProvider() : base(TypeDescriptor.GetProvider(typeof(object))) { }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new Descriptor(base.GetTypeDescriptor(objectType, instance));
        }

        class Descriptor : CustomTypeDescriptor
        {
            public Descriptor(ICustomTypeDescriptor parent) : base(parent) { }

            public override EventDescriptorCollection GetEvents() { return AddChangedEvents(base.GetEvents()); }
            public override EventDescriptorCollection GetEvents(Attribute[] attributes) { return AddChangedEvents(base.GetEvents(attributes)); }

            EventDescriptorCollection AddChangedEvents(EventDescriptorCollection events)
            {
                List<EventDescriptor> all = events.Cast<EventDescriptor>().ToList();
                // An event already declared as Name+"Changed" is kept. Only the missing ones are
                // added.
                foreach (PropertyDescriptor property in GetProperties())
                    if (events.Find(property.Name + "Changed", false) == null)
                        all.Add(new ChangedEvent(property.Name));
                return new EventDescriptorCollection(all.ToArray());
            }
        }

        class ChangedEvent : EventDescriptor
        {
            /// <summary>
            /// Static and keyed on the component and handler pair, so RemoveEventHandler can find
            /// the wrapper AddEventHandler made. An entry, and the component it holds, stays until
            /// that handler is removed.
            /// </summary>
            static readonly Dictionary<Tuple<object, Delegate>, PropertyChangedEventHandler> listeners = new Dictionary<Tuple<object, Delegate>, PropertyChangedEventHandler>();
            readonly string property;

            public ChangedEvent(string property) : base(property + "Changed", null) { this.property = property; }

            public override Type ComponentType { get { return typeof(object); } }
            /// <summary>
            /// EventHandler is the type that binding expects for a Name+"Changed" event.
            /// </summary>
            public override Type EventType { get { return typeof(EventHandler); } }
            public override bool IsMulticast { get { return true; } }

            public override void AddEventHandler(object component, Delegate value)
            {
                // A component without INotifyPropertyChanged gets no notifications, and the
                // handler is not stored.
                if (!(component is INotifyPropertyChanged notifier))
                    return;
                EventHandler handler = (EventHandler)value;
                PropertyChangedEventHandler listener = (s, e) =>
                {
                    // A null or empty name means every property changed, so every Changed event
                    // fires.
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == property)
                        handler(component, EventArgs.Empty);
                };
                listeners[Tuple.Create(component, value)] = listener;
                notifier.PropertyChanged += listener;
            }

            public override void RemoveEventHandler(object component, Delegate value)
            {
                PropertyChangedEventHandler listener;
                var key = Tuple.Create(component, value);
                if (listeners.TryGetValue(key, out listener))
                {
                    ((INotifyPropertyChanged)component).PropertyChanged -= listener;
                    listeners.Remove(key);
                }
            }
        }
    }
}
