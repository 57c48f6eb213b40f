using UnityEngine;

/// <summary>
/// Marks a path node object in the scene; AIPath.DeletePath removes every one.
/// </summary>
public class AINode : MonoBehaviour
{
}
