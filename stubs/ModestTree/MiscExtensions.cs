// Stand-in for ModestTree (Zenject's utility library): the dictionary helper that src/ calls.
using System.Collections.Generic;

namespace ModestTree
{
    public static class MiscExtensions
    {
        public static TVal GetValueAndRemove<TKey, TVal>(this IDictionary<TKey, TVal> dictionary, TKey key)
        {
            var value = dictionary[key];
            dictionary.Remove(key);
            return value;
        }
    }
}
