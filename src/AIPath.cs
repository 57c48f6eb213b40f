/*
 * Builds a waypoint list from the first node of each line in the generated track hull and draws it
 * as green gizmo spheres; it can also remove every AINode object from the scene. Start must run
 * before GeneratePath.
 */
using System.Collections.Generic;
using System.Linq;
using TrackGenerator;
using UnityEngine;
using TrackGenerator.HullGenerator;

public class AIPath : MonoBehaviour
{
    private RandomTrackGenerator generator;

    private List<Vector3> PathPoints;

    private void Start()
    {
        generator = FindObjectOfType<RandomTrackGenerator>();

        PathPoints = new List<Vector3>();
    }

    private void Update()
    {

    }

    public void DeletePath()
    {
        foreach (AINode node in FindObjectsOfType<AINode>())
        {
            Destroy(node.gameObject);
        }
    }

    /// <summary>
    /// Appends to the same list on every call and returns that list itself, so repeated calls pile
    /// up points.
    /// </summary>
    public List<Vector3> GeneratePath()
    {
        foreach(Line line in generator.GetHull())
        {
            PathPoints.Add(line.Nodes.First().Pos.AsVec3());
        }
        return PathPoints;
    }

    private void OnDrawGizmos()
    {
        if(PathPoints == null) return;

        Gizmos.color = Color.green;
        foreach(Vector3 node in PathPoints)
        {
            Gizmos.DrawWireSphere(node, 10f);
        }
    }
}
