/*
 * Holds a 2D point with an integer id; subtracting one node from another gives the vector from the
 * second to the first, and ToString prints the id and coordinates.
 */
using UnityEngine;

namespace TrackGenerator.HullGenerator
{
    public class Node
    {
        public float x;
        public float y;
        public int id;

        public Node(float x, float y, int id)
        {
            this.x = x;
            this.y = y;
            this.id = id;
        }

        public Vector2 Pos { get => new Vector2(x, y); }

        public static Vector2 operator -(Node a, Node b)
        {
            return a.Pos - b.Pos;
        }

        public override string ToString()
        {
            return id + ": (" + x + ", " + y + ")";
        }
    }
}
