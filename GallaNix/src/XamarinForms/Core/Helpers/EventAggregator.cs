using System;
using System.Collections.Generic;
using System.Linq;

namespace XamarinForms.Core.Helpers
{
    /// <summary>
    /// Process-wide publish/subscribe keyed by string. Handlers are held strongly and called
    /// synchronously on the sender's thread.
    /// </summary>
    public sealed class EventAggregator
    {
        private readonly Dictionary<string, List<Delegate>> _handlers = new Dictionary<string, List<Delegate>>();

        public static EventAggregator Current { get; } = new EventAggregator();

        private EventAggregator()
        {
        }

        public void Subscribe(string key, Action handler)
        {
            Add(key, handler);
        }

        public void Subscribe<T>(string key, Action<T> handler)
        {
            Add(key, handler);
        }

        /// <summary>
        /// Removes every handler of the key, whoever subscribed it.
        /// </summary>
        public void Unsubscribe(string key)
        {
            lock (_handlers)
            {
                _handlers.Remove(key);
            }
        }

        /// <summary>
        /// Removes one handler of the key, equal by target and method.
        /// </summary>
        public void Unsubscribe(string key, Action handler)
        {
            lock (_handlers)
            {
                if (_handlers.TryGetValue(key, out var list))
                {
                    list.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Removes every handler of the key that takes a T payload.
        /// </summary>
        public void Unsubscribe<T>(string key)
        {
            lock (_handlers)
            {
                if (_handlers.TryGetValue(key, out var list))
                {
                    list.RemoveAll(x => x is Action<T>);
                }
            }
        }

        /// <summary>
        /// Calls the key's handlers that take no payload.
        /// </summary>
        public void SendMessage(string key)
        {
            foreach (var handler in Snapshot(key).OfType<Action>())
            {
                handler();
            }
        }

        /// <summary>
        /// Calls the key's handlers that accept a T payload; others are skipped.
        /// </summary>
        public void SendMessage<T>(string key, T payload)
        {
            foreach (var handler in Snapshot(key).OfType<Action<T>>())
            {
                handler(payload);
            }
        }

        private void Add(string key, Delegate handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_handlers)
            {
                if (!_handlers.TryGetValue(key, out var list))
                {
                    list = new List<Delegate>();
                    _handlers[key] = list;
                }

                list.Add(handler);
            }
        }

        private Delegate[] Snapshot(string key)
        {
            lock (_handlers)
            {
                return _handlers.TryGetValue(key, out var list) ? list.ToArray() : Array.Empty<Delegate>();
            }
        }
    }
}
