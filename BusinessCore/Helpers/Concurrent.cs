using System;
using System.Collections.Generic;

namespace TELTATRA.BusinessCore.Helpers
{
    public interface IConcurrent<T>
    {
        T Value { get; }

        /// <summary>
        /// Applies the update under a lock; answers whether the value changed.
        /// </summary>
        bool TryUpdate(Func<T, T> update);
    }

    /// <summary>
    /// A value shared between threads; reads and updates take the same lock.
    /// </summary>
    public class Concurrent<T> : IConcurrent<T>
    {
        private readonly object _lock = new object();
        private T _value;

        public Concurrent(T value)
        {
            _value = value;
        }

        public T Value
        {
            get
            {
                lock (_lock) return _value;
            }
        }

        public bool TryUpdate(Func<T, T> update)
        {
            lock (_lock)
            {
                var newValue = update(_value);
                if (EqualityComparer<T>.Default.Equals(newValue, _value)) return false;

                _value = newValue;
                return true;
            }
        }
    }
}
