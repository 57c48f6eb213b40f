using System;
using UnityEngine;

/// <summary>
/// One entry of SoundManager's list: the name of an event type and the clip it plays.
/// </summary>
[Serializable]
public class SoundData
{
    public string type;
    public AudioClip clip;
}
