using System;
using System.Collections.Generic;
using System.Linq;
using TrackGenerator;
using TrackGenerator.HullGenerator;
using UnityEngine;

/// <summary>
/// Spawns the players' cars on the start line, the hull's longest line, which AiSpawnHelper leaves
/// free of opponents.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    [SerializeField]
    private CarBehavior playerPrefab;
    [SerializeField]
    private int playerCount = 1;

    private RandomTrackGenerator trackGenerator;
    private CamFocus camFocus;
    private readonly List<CarBehavior> players = new List<CarBehavior>();

    private EventHandler<DestroyEvent> onDestroyEvent;

    void Start()
    {
        trackGenerator = FindObjectOfType<RandomTrackGenerator>();
        camFocus = FindObjectOfType<CamFocus>();

        onDestroyEvent = (sender, e) =>
        {
            players.ForEach(player => Destroy(player.gameObject));
            players.Clear();
        };
        Eventbus.Instance.Suscribe(onDestroyEvent);
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(onDestroyEvent);
    }

    public int GetPlayerCount()
    {
        return playerCount;
    }

    /// <summary>
    /// Places the cars at even steps along the start line, facing along it, numbered from 0.
    /// </summary>
    public List<CarBehavior> SpawnPlayers()
    {
        Line startLine = trackGenerator.GetHull().OrderByDescending(line => line.GetLength()).First();
        float orientation = startLine.getOrientation() * Mathf.Rad2Deg;

        for (int i = 0; i < playerCount; i++)
        {
            Vector2 pos = startLine.First().Pos + startLine.GetDir() * (startLine.GetLength() * (i + 1) / (playerCount + 1));
            CarBehavior car = Instantiate(playerPrefab, pos.AsVec3().AddToYValue(0.5f), Quaternion.Euler(0, orientation, 0));
            car.SetPlayerNumber(i);
            players.Add(car);

            Eventbus.Instance.Publish(this, new PlayerSpawnedEvent(car.gameObject));
            camFocus.AddCar(car.gameObject);
        }

        return new List<CarBehavior>(players);
    }
}
