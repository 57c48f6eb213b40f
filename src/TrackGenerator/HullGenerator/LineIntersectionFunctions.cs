/*
 * Solves p + t·r = q + u·s with 2D cross products to test whether two segments meet. Hull's
 * loop-crossing check calls it, and collinear overlapping segments count as not meeting.
 */
using System;
using UnityEngine;

namespace TrackGenerator.HullGenerator
{
    public static class LineIntersectionFunctions
    {
        /// <summary>
        /// True when the two segments meet, ends included; parallel segments never do. The meeting
        /// point is returned in intersection.
        /// </summary>
        public static bool LineSegmentsIntersection(Line l1, Line l2, out Vector2 intersection)
        {
            intersection = Vector2.zero;

            Vector2 p = l1.Nodes[0].Pos, r = l1.Nodes[1] - l1.Nodes[0];
            Vector2 q = l2.Nodes[0].Pos, s = l2.Nodes[1] - l2.Nodes[0];

            float denominator = Cross(r, s);
            if (Math.Abs(denominator) < 1e-6f)
            {
                return false;
            }

            // t and u are the fractions along each segment: (0,0)-(2,0) against (1,-1)-(1,1) gives
            // denominator 4, t = 2/4 and u = 2/4, so the meeting point is (1,0).
            float t = Cross(q - p, s) / denominator;
            float u = Cross(q - p, r) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return false;
            }

            intersection = p + r * t;
            return true;
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }
    }
}
