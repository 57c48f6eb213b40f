using UnityEngine;

public static class GameObjectExtensions
{
    public static float GetDistance(this GameObject from, GameObject to)
    {
        return Vector3.Distance(from.transform.position, to.transform.position);
    }
}
