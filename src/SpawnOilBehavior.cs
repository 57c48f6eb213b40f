/*
 * Lets an AI car sometimes drop an oil slick behind itself when a player car enters its trigger,
 * then waits a cooldown before it can drop another.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;

public class SpawnOilBehavior : MonoBehaviour
{
    [SerializeField]
    private GameObject oil;

    [SerializeField]
    private float spawnChance = 0.5f;

    private EnvironmentManager envMan;

    const float timeOut = 5000f;
    private float accu = 0f;
    private bool spawned = false;

    // Start is called before the first frame update
    void Start()
    {
        envMan = FindObjectOfType<EnvironmentManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!spawned)
        {
            return;
        }

        if (!GetComponent<AICarBehavior>().Play)
        {
            return;
        }

        // The 5000 ms cooldown advances only while the AI car's Play is true, and clears spawned
        // when it runs out.
        accu += Time.deltaTime * 1000;
        if (accu >= timeOut)
        {
            accu = 0;
            spawned = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("PlayerCar"))
        {
            return;
        }

        var environment = envMan.EnvObject;

        if (!environment)
        {
            return;
        }

        if (spawned)
        {
            return;
        }

        // Random.value lies in 0 to 1, so with spawnChance 0.5 roughly half of the contacts spawn.
        if (Random.value > spawnChance)
        {
            return;
        }

        // Four units behind the car, with y forced to 0.01 whatever the car's height. The 90
        // degree x tilt plus a random spin sets the slick's orientation.
        var position = -transform.forward * 4 + transform.position + new Vector3(0, 0.01f, 0);
        position.y = 0.01f;
        var rotation = Quaternion.Euler(90, Random.value * 360, 0);

        Instantiate(oil, position, rotation, environment.transform);

        spawned = true;
    }
}
