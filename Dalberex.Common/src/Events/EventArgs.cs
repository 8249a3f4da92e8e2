/*
 * Generic EventArgs carrying one read-only value, set once through the constructor.
 */
using System;

namespace Dalberex.Common.Events
{
    public sealed class EventArgs<T> : EventArgs
    {
        public T Value { get; }

        public EventArgs(T value)
        {
            Value = value;
        }
    }
}
