using System;
using System.Linq;

namespace Vellenia.UI.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Turns a name into a property name: "user name", "user_name" and "userName" give "UserName"
        /// </summary>
        public static string ToUpperCamelCase(this string value)
        {
            // Only the first letter of each word is raised and the rest keep their case: "USER
            // name" gives "USERName". Input of separators only gives an empty string.
            return string.Concat(value.Split(new[] { ' ', '_', '-' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(word => char.ToUpperInvariant(word[0]) + word.Substring(1)));
        }
    }
}
