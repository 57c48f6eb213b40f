using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawnedEvent
{
    public PlayerSpawnedEvent(GameObject player) { GetPlayer = player; }

    public GameObject GetPlayer { get; }
}

public class DestroyEvent { }

public class PickUpCollectedEvent
{
    public PickUpCollectedEvent(GameObject player) { GetPlayer = player; }

    public GameObject GetPlayer { get; }
}

public class PointsStashEvent
{
    public PointsStashEvent(GameObject car) { GetGameObject = car; }

    public GameObject GetGameObject { get; }
}

public class MultiplierIncreasedEvent
{
    public MultiplierIncreasedEvent(int amount) { Amount = amount; }

    public int Amount { get; }
}

public class StartDrivingEvent
{
    public StartDrivingEvent(List<CarBehavior> players) { Players = players; }

    public List<CarBehavior> Players { get; }
}

public class StartRequestedEvent
{
    public StartRequestedEvent(string seed, bool isChallengeMode, int playerCount)
    {
        Seed = seed;
        IsChallengeMode = isChallengeMode;
        PlayerCount = playerCount;
    }

    public string Seed { get; }
    public bool IsChallengeMode { get; }
    public int PlayerCount { get; }
}

public class TrackGeneratedEvent { }
