using System;
using System.Collections.Generic;
using System.Linq;
using TrackGenerator;
using TrackGenerator.HullGenerator;
using UnityEngine;

/// <summary>
/// Owns a round's opponents and EnvObject, the parent of its obstacles and oil.
/// </summary>
public class EnvironmentManager : MonoBehaviour
{
    [SerializeField]
    private List<AICarBehavior> aiCarPrefabs;
    [SerializeField]
    private float minLineLength = 20f;

    private GameObject envObject;
    private readonly List<AICarBehavior> aiCars = new List<AICarBehavior>();
    private RandomTrackGenerator trackGenerator;
    private AIPath aiPath;

    private EventHandler<TrackGeneratedEvent> onTrackGenerated;
    private EventHandler<StartDrivingEvent> onStartDriving;
    private EventHandler<DestroyEvent> onDestroyEvent;

    public GameObject EnvObject { get { return envObject; } }

    void Start()
    {
        trackGenerator = FindObjectOfType<RandomTrackGenerator>();
        aiPath = FindObjectOfType<AIPath>();

        // The longest hull line is the start line, where no opponent spawns.
        onTrackGenerated = (sender, e) =>
        {
            envObject = new GameObject("EnvObject");
            List<Line> hull = trackGenerator.GetHull();
            Line startLine = hull.OrderByDescending(line => line.GetLength()).First();
            var spawnHelper = new AiSpawnHelper(minLineLength, aiCarPrefabs, trackGenerator);
            aiCars.AddRange(spawnHelper.GenerateSpawnPointsForAi(hull, startLine));
            aiPath.GeneratePath();
        };
        Eventbus.Instance.Suscribe(onTrackGenerated);

        onStartDriving = (sender, e) =>
        {
            aiCars.ForEach(car => car.StartDriving());
        };
        Eventbus.Instance.Suscribe(onStartDriving);

        onDestroyEvent = (sender, e) =>
        {
            Destroy(envObject);
            aiCars.ForEach(car => Destroy(car.gameObject));
            aiCars.Clear();
            aiPath.DeletePath();
        };
        Eventbus.Instance.Suscribe(onDestroyEvent);
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(onTrackGenerated);
        Eventbus.Instance.Unsuscribe(onStartDriving);
        Eventbus.Instance.Unsuscribe(onDestroyEvent);
    }
}
