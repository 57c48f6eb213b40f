/*
 * Draws a temporary line in the scene by creating a GameObject with a LineRenderer between two
 * points, which is destroyed after the given duration in seconds (120 by default).
 */
using UnityEngine;

public class DebugRenderer
{
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 120)
    {
        GameObject myLine = new GameObject()
        {
            transform =
            {
                position = start
            }
        };
        
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.SetColors(color, color);
        lr.SetWidth(0.1f, 0.1f);
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        Object.Destroy(myLine, duration);
    }
}
