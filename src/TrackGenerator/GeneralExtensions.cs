using UnityEngine;

namespace TrackGenerator
{
    public static class GeneralExtensions
    {
        /// <summary>
        /// Restituisce true se la distanza fra le due coordinate è più piccola di eps
        /// </summary>
        public static bool IsNear(this (int x, int z) t1, (int x, int z) t2, float eps)
        {
            int dx = t1.x - t2.x;
            int dz = t1.z - t2.z;

            // Squares are compared so no square root is needed; e.g. (0,0) and (3,4) give 25 < 36
            // when eps is 6.
            return dx * dx + dz * dz < eps * eps;
        }

        /// <summary>
        /// (x, y) on the ground plane: (x, 0, y).
        /// </summary>
        public static Vector3 AsVec3(this Vector2 v)
        {
            return new Vector3(v.x, 0, v.y);
        }

        public static HullGenerator.Node ToNode(this Vector2 v)
        {
            return new HullGenerator.Node(v.x, v.y, 0);
        }

        /// <summary>
        /// The left normal, as Line.GetNormal gives it: the vector turned 90° counterclockwise.
        /// </summary>
        public static Vector2 GetNormal(this Vector2 v)
        {
            return new Vector2(-v.y, v.x).normalized;
        }

        public static float AbsDistanceTo(this Vector2 from, Vector2 to)
        {
            return System.Math.Abs((from - to).magnitude);
        }

        public static void SetParent(this GameObject child, GameObject parent)
        {
            child.transform.SetParent(parent.transform);
        }

        public static Vector3 AddToYValue(this Vector3 v, float y)
        {
            return new Vector3(v.x, v.y + y, v.z);
        }
    }
}
