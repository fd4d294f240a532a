/*
 * Tests whether a type implements a given interface by searching the interfaces returned by
 * GetInterfaces.
 */
using System;
using System.Linq;

namespace Vellenia.GMTK23.Extensions
{
    public static class TypeExtension
    {
        public static bool ImplementsInterface(this Type type, Type implements)
        {
            return type.GetInterfaces().FirstOrDefault(x => x == implements) != null;
        }
    }
}
