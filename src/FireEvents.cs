using System.Collections.Generic;
using TrackGenerator;
using UnityEngine;

/// <summary>
/// Starts a round: the old one is torn down, the track generated, the AI cars and then the
/// players spawned, and everyone starts driving.
/// </summary>
public class FireEvents : MonoBehaviour
{
    [SerializeField]
    private string seed;
    [SerializeField]
    private bool isChallengeMode;

    private PlayerManager playerManager;
    private RandomTrackGenerator trackGenerator;
    private bool firstRoundStarted;

    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
        trackGenerator = FindObjectOfType<RandomTrackGenerator>();
    }

    // The first round starts on the first frame, once every component of the scene has started.
    void Update()
    {
        if (!firstRoundStarted)
        {
            firstRoundStarted = true;
            FireStartEvent();
        }
    }

    /// <summary>
    /// The players spawn after the AI cars, which learn of them from PlayerSpawnedEvent.
    /// </summary>
    public void FireStartEvent()
    {
        Eventbus.Instance.Publish(this, new DestroyEvent());
        Eventbus.Instance.Publish(this, new StartRequestedEvent(seed, isChallengeMode, playerManager.GetPlayerCount()));

        trackGenerator.GenerateNewPath();

        List<CarBehavior> players = playerManager.SpawnPlayers();
        Eventbus.Instance.Publish(this, new StartDrivingEvent(players));
    }
}
