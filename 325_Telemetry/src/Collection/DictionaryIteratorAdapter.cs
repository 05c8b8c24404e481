/*
 * Exposes a generic IEnumerator<DictionaryEntry> through the non-generic IDictionaryEnumerator
 * interface, so code expecting a dictionary enumerator can walk a sequence of entries. Each member
 * forwards to the wrapped enumerator. Entry, Key, Value and Current all read its current entry, so
 * they are meaningful only after MoveNext has returned true.
 */
namespace Telemetry.Collection
{
    using System.Collections;
    using System.Collections.Generic;

    public class DictionaryIteratorAdapter : IDictionaryEnumerator
    {
        private readonly IEnumerator<DictionaryEntry> _enumerator;

        public DictionaryIteratorAdapter(IEnumerator<DictionaryEntry> enumerator)
        {
            this._enumerator = enumerator;
        }

        public DictionaryEntry Entry
        {
            get { return this._enumerator.Current; }
        }

        public object Key
        {
            get { return this._enumerator.Current.Key; }
        }

        public object Value
        {
            get { return this._enumerator.Current.Value; }
        }        

        public object Current
        {
            get { return this._enumerator.Current; }
        }

        public bool MoveNext()
        {
            return this._enumerator.MoveNext();
        }

        public void Reset()
        {
            this._enumerator.Reset();
        }
    }
}
