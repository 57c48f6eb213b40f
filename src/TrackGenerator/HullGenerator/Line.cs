/*
 * Holds a segment of two Node values, start then end, in one fixed array. Enumeration walks that
 * array in order, so LINQ First() and Last() give start and end, and the direction, normal,
 * orientation and length helpers all depend on that order. Swapping or replacing an endpoint
 * changes what they return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace TrackGenerator.HullGenerator
{
    public class Line : IEnumerable<Node>
    {
        /// <summary>
        /// Returns the internal array itself, so writes through it change this line.
        /// </summary>
        public Node[] Nodes { get => nodes; }

        private Node[] nodes = new Node[2];

        public Line(Node n1, Node n2)
        {
            nodes[0] = n1;
            nodes[1] = n2;
        }

        public void SwapStartEnd()
        {
            Node temp = nodes[0];
            nodes[0] = nodes[1];
            nodes[1] = temp;
        }

        public void SetNewStartPoint(Vector2 p)
        {
            nodes[0] = new Node(p.x, p.y, 0);
        }

        public void SetNewEndPoint(Vector2 p)
        {
            nodes[1] = new Node(p.x, p.y, 0);
        }

        public float getOrientation()
        {
            Vector2 temp = this.Last() - this.First();

            // Arguments are x then y, so the angle is measured from the +y axis toward +x; a
            // direction of (1,0) gives pi/2.
            return Mathf.Atan2(temp.x, temp.y);
        }

        public float GetLength()
        {
            float length = Math.Abs((this.First().Pos - this.Last().Pos).magnitude);

            // Fails only for NaN, which is returned as 0.
            if (length == length)
            {
                return length;
            }
            else
            {
                return 0;
            }
        }

        public Vector2 GetNormal()
        {
            Vector2 lineVector = this.Last() - this.First();

            // Rotates the direction 90 degrees counterclockwise; a zero-length line gives a zero
            // vector.
            return new Vector2(-lineVector.y, lineVector.x).normalized;
        }

        public static double getLength(Node node1, Node node2)
        {
            // Yields the squared distance: nodes at (0,0) and (3,4) give 25, not 5.
            return Math.Pow(node1.y - node2.y, 2) + Math.Pow(node1.x - node2.x, 2);
        }

        public bool IsPointNearStartOrEnd(Vector2 p, float eps)
        {
            foreach (Node n in this.nodes)
            {
                // Strict comparison, so a point exactly eps away does not count.
                if (Math.Abs((n.Pos - p).magnitude) < eps)
                {
                    return true;
                }
            }

            return false;
        }

        public Vector2 GetMidPoint()
        {
            Vector2 zeroVector = new Vector2(0, 0);
            // Sums both positions before halving: (0,0) and (2,4) give (1,2).
            Vector2 temp = this.Select(node => node.Pos).Aggregate(zeroVector, (vec1, vec2) => vec1 + vec2);

            return new Vector2(temp.x / 2, temp.y / 2);
        }

        public Vector2 GetDir()
        {
            Vector2 temp = this.Last() - this.First();

            return temp.normalized;
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return ((IEnumerable<Node>)this.nodes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public override string ToString()
        {
            return "Nodes: " + string.Join(" ", this.nodes);
        }
    }
}
