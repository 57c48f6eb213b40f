/*
 * Plays a clip whenever a multiplier increase is published on the event bus, with clips looked up
 * by event type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private List<SoundData> sounds;
    private Dictionary<System.Type, AudioClip> soundMap;
    private AudioSource source;
    private EventHandler<MultiplierIncreasedEvent> onMultiplierIncreased;

    // Start is called before the first frame update
    void Start()
    {
        soundMap = new Dictionary<System.Type, AudioClip>();
        source = GetComponent<AudioSource>();

        foreach (var sound in sounds)
        {
            // Type.GetType returns null for an unresolved name, which Add rejects with an
            // exception, as it does duplicate types.
            soundMap.Add(System.Type.GetType(sound.type), sound.clip);
        }

        onMultiplierIncreased = (sender, @event) =>
        {
            // Throws KeyNotFoundException if no entry names this event type.
            source.PlayOneShot(soundMap[typeof(MultiplierIncreasedEvent)]);
        };
        Eventbus.Instance.Suscribe(onMultiplierIncreased);
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(onMultiplierIncreased);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
