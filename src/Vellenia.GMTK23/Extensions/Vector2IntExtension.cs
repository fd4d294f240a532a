/*
 * Lifts a grid coordinate onto the z = 0 plane, e.g. (2, 5) becomes (2, 5, 0).
 */
using UnityEngine;

namespace Vellenia.GMTK23.Extensions
{
    public static class Vector2IntExtension
    {
        public static Vector3 ToVector3(this Vector2Int vector)
        {
            return new Vector3(vector.x, vector.y, 0);
        }
    }
}
