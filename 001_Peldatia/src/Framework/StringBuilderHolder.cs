/*
 * Wraps a StringBuilder for reuse through CapacitiblePool. The constructor is internal, and the
 * pool level is taken from the requested size while the actual buffer is rounded up to a power of
 * two. Append calls return the holder so they can be chained. Disposing hands the holder back with
 * CapacitiblePool.Free.
 */
using System;
using System.Text;

namespace Peldatia.Framework
{
    public class StringBuilderHolder : ICapacitible, IDisposable
    {
        public StringBuilder builder => this._builder;

        private readonly StringBuilder _builder;
        private readonly int _capacityLevel;

        public int capacityLevel => this._capacityLevel;

        public int Capacity
        {
            get { return this._builder.Capacity; }
            // EnsureCapacity only grows the buffer, so setting a value smaller than the current
            // capacity changes nothing.
            set { this._builder.EnsureCapacity(value); }
        }

        internal StringBuilderHolder(int capacity)
        {
            // capacityLevel is the pool level of the requested size, which Free files it under.
            this._capacityLevel = CapacitiblePool<StringBuilderHolder>.GetCapacityLevel(capacity);
            this._builder = new StringBuilder(RealCapacity(capacity));
        }

        /// <summary>
        /// Unlike the chaining overloads, this returns the builder's whole content after the
        /// append, not just the newly formatted part.
        /// </summary>
        public string AppendFormat(string format, params object[] args)
        {
            return this._builder.AppendFormat(format, args).ToString();
        }

        public StringBuilderHolder Append(string val)
        {
            this._builder.Append(val);
            return this;
        }

        public StringBuilderHolder Append(char c)
        {
            this._builder.Append(c);
            return this;
        }

        public StringBuilderHolder AppendLine(string val)
        {
            this._builder.AppendLine(val);
            return this;
        }

        public StringBuilderHolder AppendFormatWithNewLine(string val, params object[] args)
        {
            this._builder.AppendFormat(val, args).AppendLine();
            return this;
        }

        public void Clear()
        {
            this._builder.Clear();
        }

        public override string ToString()
        {
            return this._builder.ToString();
        }

        /// <summary>
        /// Doubles from 16 until the request is reached. For 100 that is 16, 32, 64, 128, giving
        /// 128. Any request of 16 or less gives 16.
        /// </summary>
        private static int RealCapacity(int capacity)
        {
            int cap = 16;
            while (cap < capacity)
            {
                cap *= 2;
            }

            return cap;
        }

        /// <summary>
        /// As an explicit interface member, this is reached only through a using block or a cast to
        /// IDisposable.
        /// </summary>
        void IDisposable.Dispose()
        {
            CapacitiblePool<StringBuilderHolder>.Free(this);
        }
    }
}
