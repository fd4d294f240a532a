/*
 * Adds Pop, which removes a key and returns its value in one call, and throws KeyNotFoundException
 * when the key is absent.
 */
using System;
using System.Collections.Generic;

namespace Vellenia.GameCore.Extensions
{
    public static class DictionaryExtension
    {
        public static TValue Pop<TKey, TValue>(this Dictionary<TKey, TValue> dictionary,
            TKey key)
        {
            if (!dictionary.ContainsKey(key))
            {
                throw new KeyNotFoundException($"Dictionary does not contain a key {key}");
            }

            var value = dictionary[key];
            dictionary.Remove(key);
            return value;
        }
    }
}
