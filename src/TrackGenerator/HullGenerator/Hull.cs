using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TrackGenerator.HullGenerator
{
    /// <summary>
    /// A closed loop around a set of nodes: first their convex hull, then a concave hull that digs
    /// edges in toward the nodes inside. Loops run counter-clockwise in (x, y).
    /// </summary>
    public class Hull
    {
        private List<Node> nodes = new List<Node>();
        private List<Node> convexHull = new List<Node>();

        /// <summary>
        /// Andrew's monotone chain; nodes on a straight stretch of the hull are left inside.
        /// </summary>
        public void SetConvexHull(List<Node> nodes)
        {
            this.nodes = nodes;
            var sorted = nodes.OrderBy(n => n.x).ThenBy(n => n.y).ToList();
            var lower = Chain(sorted);
            sorted.Reverse();
            var upper = Chain(sorted);
            convexHull = lower.Take(lower.Count - 1).Concat(upper.Take(upper.Count - 1)).ToList();
        }

        private static List<Node> Chain(List<Node> sorted)
        {
            var chain = new List<Node>();
            foreach (var node in sorted)
            {
                while (chain.Count >= 2 && Cross(chain[chain.Count - 1] - chain[chain.Count - 2], node - chain[chain.Count - 1]) <= 0)
                {
                    chain.RemoveAt(chain.Count - 1);
                }
                chain.Add(node);
            }
            return chain;
        }

        /// <summary>
        /// Repeatedly replaces an edge a-b, longest first, by a-p-b for an inner node p on its
        /// inner side within scaleFactor of the edge, whose angle a-p-b has a cosine below
        /// concavity (-1 keeps the convex hull); the widest such angle wins. A dig whose new edges
        /// would cross the loop is skipped.
        /// </summary>
        public List<Line> SetConcaveHull(float concavity, int scaleFactor)
        {
            var loop = new List<Node>(convexHull);
            var inner = nodes.Except(convexHull).ToList();
            bool dug = true;
            while (dug)
            {
                dug = false;
                var edges = Enumerable.Range(0, loop.Count).OrderByDescending(i => (loop[(i + 1) % loop.Count] - loop[i]).magnitude);
                foreach (int i in edges)
                {
                    Node a = loop[i], b = loop[(i + 1) % loop.Count];
                    Node best = null;
                    float bestCosine = concavity;
                    foreach (var p in inner)
                    {
                        float cosine = Vector2.Dot((a - p).normalized, (b - p).normalized);
                        if (cosine < bestCosine && Cross(b - a, p - a) > 0 && DistanceToEdge(p, a, b) < scaleFactor
                            && !Crosses(a, p, loop) && !Crosses(p, b, loop))
                        {
                            best = p;
                            bestCosine = cosine;
                        }
                    }
                    if (best != null)
                    {
                        loop.Insert(i + 1, best);
                        inner.Remove(best);
                        dug = true;
                        break;
                    }
                }
            }
            return loop.Select((node, i) => new Line(node, loop[(i + 1) % loop.Count])).ToList();
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        private static float DistanceToEdge(Node p, Node a, Node b)
        {
            Vector2 edge = b - a;
            float t = Mathf.Clamp(Vector2.Dot(p - a, edge) / Vector2.Dot(edge, edge), 0, 1);
            return Vector2.Distance(p.Pos, a.Pos + edge * t);
        }

        /// <summary>
        /// Whether the segment from-to meets an edge of the loop that does not end in from or to.
        /// </summary>
        private static bool Crosses(Node from, Node to, List<Node> loop)
        {
            var segment = new Line(from, to);
            for (int i = 0; i < loop.Count; i++)
            {
                Node c = loop[i], d = loop[(i + 1) % loop.Count];
                if (c == from || c == to || d == from || d == to)
                {
                    continue;
                }
                if (LineIntersectionFunctions.LineSegmentsIntersection(segment, new Line(c, d), out _))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
