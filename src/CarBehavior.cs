using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's car, driven through its Rigidbody by its player's axes ("Vertical" and
/// "Horizontal" followed by the player number). It drifts while its sideways speed is past
/// driftThreshold.
/// </summary>
public class CarBehavior : MonoBehaviour
{
    [SerializeField]
    private float acceleration = 30f;
    [SerializeField]
    private float maxSpeed = 35f;
    [SerializeField]
    private float turnSpeed = 150f;
    /// <summary>
    /// Share of the sideways speed the tyres take away per second.
    /// </summary>
    [SerializeField]
    private float grip = 2f;
    [SerializeField]
    private float driftThreshold = 4f;

    private int playerNumber;
    private Rigidbody body;
    private bool drifting;

    private readonly List<Action> onBeginDrift = new List<Action>();
    private readonly List<Action> onEndDrift = new List<Action>();

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    public int GetPlayerNumber()
    {
        return playerNumber;
    }

    public void SetPlayerNumber(int number)
    {
        playerNumber = number;
    }

    public bool IsDrifting()
    {
        return drifting;
    }

    public void AddOnBeginDriftCallback(Action callback)
    {
        onBeginDrift.Add(callback);
    }

    public void AddOnEndDriftCallback(Action callback)
    {
        onEndDrift.Add(callback);
    }

    private void FixedUpdate()
    {
        float throttle = Input.GetAxis("Vertical" + playerNumber);
        float steering = Input.GetAxis("Horizontal" + playerNumber);

        // Steering turns the car in proportion to its forward speed up to 10, so a standing car
        // does not turn. The velocity keeps its direction, so a turn becomes sideways speed.
        float forwardSpeed = transform.InverseTransformDirection(body.velocity).z;
        transform.Rotate(new Vector3(0, steering * turnSpeed * Mathf.Clamp(forwardSpeed / 10, -1, 1) * Time.fixedDeltaTime, 0));

        Vector3 local = transform.InverseTransformDirection(body.velocity);
        local.x -= local.x * Mathf.Clamp01(grip * Time.fixedDeltaTime);
        local.y = 0;
        local.z = Mathf.Clamp(local.z + throttle * acceleration * Time.fixedDeltaTime, -maxSpeed / 2, maxSpeed);
        body.velocity = transform.rotation * local;

        bool driftingNow = Mathf.Abs(local.x) > driftThreshold;
        if (driftingNow && !drifting)
        {
            drifting = true;
            onBeginDrift.ForEach(callback => callback());
        }
        else if (!driftingNow && drifting)
        {
            drifting = false;
            // Published before the end callbacks, so the car's score is banked before Score
            // clears it.
            Eventbus.Instance.Publish(this, new PointsStashEvent(gameObject));
            onEndDrift.ForEach(callback => callback());
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag(Constants.Tags.pickup))
        {
            return;
        }

        Eventbus.Instance.Publish(this, new PickUpCollectedEvent(gameObject));
        Destroy(other.gameObject);
    }
}
