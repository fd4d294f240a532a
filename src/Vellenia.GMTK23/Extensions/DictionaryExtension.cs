/*
 * Serializes any non-generic IDictionary to a JSON string with Newtonsoft.Json's default settings.
 */
using System.Collections;
using Newtonsoft.Json;

namespace Vellenia.GMTK23.Extensions
{
    public static class DictionaryExtension
    {
        public static string ToJson(this IDictionary dictionary)
        {
            return JsonConvert.SerializeObject(dictionary);
        }
    }
}
