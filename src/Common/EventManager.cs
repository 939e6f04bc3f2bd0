using System.Collections.Generic;
using UnityEngine.Events;

namespace RocketMan.Common
{
    /// <summary>
    /// Static event hub: listeners register for one event type and are called when an event of
    /// that type is triggered.
    /// </summary>
    public static class EventManager
    {
        private static readonly Dictionary<RocketManEventType, List<UnityAction<RocketManEvent>>> _listeners =
            new Dictionary<RocketManEventType, List<UnityAction<RocketManEvent>>>();

        public static void RegisterListener(RocketManEventType type, UnityAction<RocketManEvent> listener)
        {
            if (!_listeners.TryGetValue(type, out var listeners))
            {
                listeners = new List<UnityAction<RocketManEvent>>();
                _listeners.Add(type, listeners);
            }

            listeners.Add(listener);
        }

        public static void UnregisterListener(RocketManEventType type, UnityAction<RocketManEvent> listener)
        {
            if (_listeners.TryGetValue(type, out var listeners))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Calls a copy of the listener list, so listeners may register or unregister others while
        /// the event is being sent.
        /// </summary>
        public static void TriggerEvent(RocketManEvent e)
        {
            if (_listeners.TryGetValue(e.Type, out var listeners))
            {
                foreach (var listener in listeners.ToArray())
                {
                    listener(e);
                }
            }
        }
    }
}
