// Replacement for the Poly2Mesh utility: turns a planar outline with holes into a GameObject whose
// mesh covers the outline minus its holes. Not the utility's code: only the members this project
// calls; the triangulation is NetTopologySuite's constrained Delaunay triangulator.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.Triangulate.Polygon;
using UnityEngine;

public static class Poly2Mesh
{
    public class Polygon
    {
        /// <summary>The outline's points, in order, not closed.</summary>
        public List<Vector3> outside = new List<Vector3>();
        public List<List<Vector3>> holes = new List<List<Vector3>>();
        public Vector3 planeNormal;
        private Vector3 axisU, axisV;

        /// <summary>The outline's plane normal (Newell's method), turned to the side of hint.</summary>
        public void CalcPlaneNormal(Vector3 hint)
        {
            var normal = Vector3.zero;
            for (int i = 0; i < outside.Count; i++)
            {
                Vector3 a = outside[i], b = outside[(i + 1) % outside.Count];
                normal += new Vector3((a.y - b.y) * (a.z + b.z), (a.z - b.z) * (a.x + b.x), (a.x - b.x) * (a.y + b.y));
            }
            planeNormal = Vector3.Dot(normal, hint) < 0 ? -normal.normalized : normal.normalized;
        }

        /// <summary>Picks the two axes of the plane that the points are flattened onto.</summary>
        public void CalcRotation()
        {
            var other = System.Math.Abs(planeNormal.x) > 0.9f ? Vector3.up : Vector3.right;
            axisV = Vector3.Cross(planeNormal, other).normalized;
            axisU = Vector3.Cross(axisV, planeNormal).normalized;
        }

        internal Coordinate Flatten(Vector3 p) => new Coordinate(Vector3.Dot(p, axisU), Vector3.Dot(p, axisV));

        internal Vector3 Lift(Coordinate c, float offset) => axisU * (float)c.X + axisV * (float)c.Y + planeNormal * offset;
    }

    public static GameObject CreateGameObject(Polygon polygon, string name)
    {
        var factory = new GeometryFactory();
        Geometry Area(List<Vector3> ring) =>
            GeometryFixer.Fix(factory.CreatePolygon(ring.Append(ring[0]).Select(polygon.Flatten).ToArray()));

        var area = polygon.holes.Aggregate(Area(polygon.outside), (shape, hole) => shape.Difference(Area(hole)));
        var offset = Vector3.Dot(polygon.outside[0], polygon.planeNormal);

        var vertices = new List<Vector3>();
        var index = new Dictionary<Coordinate, int>();
        var triangles = new List<int>();
        var triangulation = ConstrainedDelaunayTriangulator.Triangulate(area);
        for (int i = 0; i < triangulation.NumGeometries; i++)
        {
            foreach (var c in triangulation.GetGeometryN(i).Coordinates.Take(3))
            {
                if (!index.TryGetValue(c, out int v))
                {
                    index[c] = v = vertices.Count;
                    vertices.Add(polygon.Lift(c, offset));
                }
                triangles.Add(v);
            }
        }

        var go = new GameObject(name);
        go.AddComponent<MeshFilter>().mesh = new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        go.AddComponent<MeshRenderer>();
        return go;
    }
}
