// Stand-in for the Skidmarks asset: records the mark sections it is given and draws nothing.
// Not the asset's code: only the members this project and the example call.
using System.Collections.Generic;
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
    public struct Section
    {
        public Vector3 position;
        public Vector3 normal;
        public float intensity;
        /// <summary>The section this one continues, or -1 where a new mark starts.</summary>
        public int lastIndex;
    }

    private readonly List<Section> sections = new List<Section>();

    public IReadOnlyList<Section> Sections => sections;

    /// <summary>Adds a section chained to lastIndex (-1 starts a new mark) and returns its index.</summary>
    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
    {
        sections.Add(new Section { position = pos, normal = normal, intensity = intensity, lastIndex = lastIndex });
        return sections.Count - 1;
    }
}
