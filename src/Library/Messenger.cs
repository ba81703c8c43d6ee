/*
 * Keeps one combined delegate per event key in a static dictionary shared by all callers.
 * AddListener and RemoveListener rebuild that delegate, and Broadcast calls it at once on the
 * caller's thread.
 */
using System;
using System.Collections.Generic;

namespace Branovia.BitcoinDealer.Library
{
    /// <summary>
    /// Global events keyed by string. Broadcasting a key nobody listens to does nothing.
    /// </summary>
    public static class Messenger
    {
        private static readonly Dictionary<string, Action> _listeners = new Dictionary<string, Action>();

        public static void AddListener(string eventType, Action handler)
        {
            Action current;
            _listeners.TryGetValue(eventType, out current);
            // A missing key leaves current null, and null plus handler is just handler. Adding the
            // same handler twice makes it run twice per broadcast.
            _listeners[eventType] = current + handler;
        }

        public static void RemoveListener(string eventType, Action handler)
        {
            Action current;
            if (!_listeners.TryGetValue(eventType, out current))
            {
                return;
            }

            // Takes off only the last added copy of handler; a handler never added leaves the list
            // unchanged.
            current -= handler;
            if (current == null)
            {
                // Dropping the emptied key keeps Broadcast from calling a null delegate.
                _listeners.Remove(eventType);
            }
            else
            {
                _listeners[eventType] = current;
            }
        }

        public static void Broadcast(string eventType)
        {
            Action handlers;
            if (_listeners.TryGetValue(eventType, out handlers))
            {
                // Delegates are immutable, so listeners a handler adds or removes take effect from
                // the next broadcast.
                handlers();
            }
        }
    }
}
