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
            int dx2 = dx * dx;
            dz *= dz;

            // Squares are compared so no square root is needed; e.g. (0,0) and (3,4) give 25 < 36
            // when eps is 6.
            return dx2 + dz < eps * eps;
        }
    }
}
