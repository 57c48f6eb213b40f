/*
 * Makes an AI car drop obstacles behind it when a tracked player is within detectionRadius. Init
 * subscribes handlers that add spawned players to the list and clear it on destroy events, so it
 * must run before FixedUpdate reads that list. Each physics step while AICarBehavior reports Play,
 * in-range players call DropObstacle, which spawns an obstacle and pushes it backward with a
 * random spread from Difficulty.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class DropObstacleBehavior : MonoBehaviour
{
    [SerializeField] private float detectionRadius;
    [SerializeField] private float cooldown;
    [SerializeField] private GameObject obstacle;

    Rigidbody body;

    private List<GameObject> players;

    private float lastSpawnTime;

    private EnvironmentManager envManager;

    private EventHandler<PlayerSpawnedEvent> spawn;
    private EventHandler<DestroyEvent> destroy;
    public void Init()
    {
        envManager = FindObjectOfType<EnvironmentManager>();

        players = new List<GameObject>();
        body = this.GetComponent<Rigidbody>();
        spawn = (sender, e) => { players.Add(e.GetPlayer); };
        destroy = (sender, e) => { players.Clear(); };
        Eventbus.Instance.Suscribe(spawn);
        Eventbus.Instance.Suscribe(destroy);
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(spawn);
        Eventbus.Instance.Unsuscribe(destroy);
    }

    private void FixedUpdate()
    {
        if (!this.GetComponent<AICarBehavior>().Play)
        {
            return;
        }
        var playerInRangeList = players.Where(player => Vector3.Distance(this.gameObject.transform.position, player.transform.position) < this.detectionRadius);

        foreach(var target in playerInRangeList)
        {
            this.DropObstacle(target);
        }
    }

    private void DropObstacle(GameObject target)
    {
        // lastSpawnTime is shared across targets, so later targets in the same step fail this
        // check unless cooldown is negative.
        if(Time.time - this.lastSpawnTime > this.cooldown)
        {
            // Identity rotation makes the relative force below act along world axes at spawn.
            GameObject summonable = Instantiate(this.obstacle, transform.position - transform.forward * 4 + transform.up, Quaternion.identity, envManager.EnvObject.transform);

            var backwardDir = -transform.forward * Difficulty.Instance.getModifier(DifProperty.PACKAGE_THROW_STRENGTH);

            float polar, elevation, radius;
            CartesianToSpherical(backwardDir, out radius, out polar, out elevation);
            // The jitter is in radians: at level 0 (modifier 5) the polar angle shifts by up to
            // ±2.5.
            polar = polar + (float) (UnityEngine.Random.value - 0.5) * Difficulty.Instance.getModifier(DifProperty.PACKAGE_THROW_ANGLE);

            Vector3 newBackwardDir;
            SphericalToCartesian(radius, polar, elevation, out newBackwardDir);
            // backwardDir already has length equal to the strength, so the force is strength
            // squared times 0.5: 0.18 at level 2 and none at level 0.
            summonable.GetComponent<Rigidbody>().AddRelativeForce(newBackwardDir * Difficulty.Instance.getModifier(DifProperty.PACKAGE_THROW_STRENGTH) * 0.5f);

            this.lastSpawnTime = Time.time;
        }

    }   
    public static void SphericalToCartesian(float radius, float polar, float elevation, out Vector3 outCart)
    {
        var a = radius * Mathf.Cos(elevation);
        outCart.x = a * Mathf.Cos(polar);
        outCart.y = radius * Mathf.Sin(elevation);
        outCart.z = a * Mathf.Sin(polar);
    }
    public static void CartesianToSpherical(Vector3 cartCoords, out float outRadius, out float outPolar, out float outElevation)
    {
        if (cartCoords.x == 0)
            cartCoords.x = Mathf.Epsilon;
        outRadius = Mathf.Sqrt((cartCoords.x * cartCoords.x)
                        + (cartCoords.y * cartCoords.y)
                        + (cartCoords.z * cartCoords.z));
        outPolar = Mathf.Atan(cartCoords.z / cartCoords.x);
        // Atan only returns (-π/2, π/2); adding π covers negative x, e.g. (-1,0,0) gives π.
        if (cartCoords.x < 0)
            outPolar += Mathf.PI;
        // A zero vector has no elevation; 0 keeps it from becoming 0/0.
        outElevation = outRadius == 0 ? 0 : Mathf.Asin(cartCoords.y / outRadius);
    }
}
