namespace RocketMan.Common
{
    /// <summary>
    /// An event sent through EventManager: its type and an optional payload.
    /// </summary>
    public class RocketManEvent
    {
        private readonly object _data;

        public RocketManEvent(RocketManEventType type) : this(type, null) { }

        public RocketManEvent(RocketManEventType type, object data)
        {
            Type = type;
            _data = data;
        }

        public RocketManEventType Type { get; }

        /// <summary>
        /// Casts the payload to the type the sender put in; throws if it is another type.
        /// </summary>
        public T GetData<T>()
        {
            return (T)_data;
        }
    }
}
