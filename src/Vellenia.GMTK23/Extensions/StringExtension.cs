/*
 * Parses a JSON object string into a typed dictionary with Newtonsoft.Json, the counterpart of
 * DictionaryExtension.ToJson.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Vellenia.GMTK23.Extensions
{
    public static class StringExtension
    {
        public static Dictionary<TKey, TValue> DictionaryFromJson<TKey, TValue>(this string json)
        {
            return JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(json);
        }
    }
}
