/*
 * Drives a rigidbody car around a looping list of waypoints given by SetAIPath, and StartDriving
 * must follow that call because it reads the first waypoint and fetches the Rigidbody. Each
 * physics step the car moves on to the next waypoint once inside checkpointRadius and yaws toward
 * a randomly shifted copy of it. While under maxSpeed it also pushes its transform forward. It
 * then casts three rays to steer away from track borders, other AI cars and obstacles. Update
 * records the sideways part of each frame's movement, which other components read through
 * sideSlipAmount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AICarBehavior : MonoBehaviour
{
    [Header("Car")]
    [SerializeField]
    private float turnSpeed = 25;
    [SerializeField]
    private float acceleration = 20f;
    [SerializeField]
    private float maxSpeed = 3f;
    [SerializeField]
    private float randomizationAmount = 1;
    [SerializeField]
    private float checkpointRadius = 20f;
    [SerializeField]
    private float raycastLength = 20;

    private Quaternion targetRotation;
    private Rigidbody body;
    private Rigidbody worldBody;

    private Vector3 lastPos;
    private Vector3 movement;
    private List<Vector3> nodes;
    /// <summary>
    /// Index into nodes; HandleNodeUpdate wraps it back to 0 after the last waypoint, so the route
    /// loops.
    /// </summary>
    private int currentNode = 0;

    private float avgVel;
    /// <summary>
    /// Current steering target: the waypoint at currentNode, with random x and z offsets added once
    /// the car has reached the previous one.
    /// </summary>
    private Vector3 pos;
    private bool play;

    public bool Play { get { return play; } }

    private float _sideSlipAmount;
    public float sideSlipAmount { get { return _sideSlipAmount; } }

    private int turnRightCounter;
    private int turnLeftCounter;

    /// <summary>
    /// Captured in Start so FixedUpdate can restore turnSpeed every step after
    /// AdjustTurnSpeedAndRotation replaces it with a distance-based value.
    /// </summary>
    private float originalTurnSpeed;

    private void Start()
    {
        originalTurnSpeed = turnSpeed; // speichere den ursprünglichen Wert von turnSpeed
    }

    public float getAvgVel()
    {
        return avgVel;
    }

    /// <summary>
    /// SetAIPath must run first, or indexing nodes throws; the first target is the raw first
    /// waypoint without any random offset.
    /// </summary>
    public void StartDriving()
    {
        body = GetComponent<Rigidbody>();
        currentNode = 0;
        pos = nodes[currentNode];
        play = true;
    }

   

    private void Update()
    {
        if (!play) return;
        SetSideSlip();
    }

    public void SetAIPath(List<Vector3> path)
    {
        nodes = new List<Vector3>(path);
        currentNode = 0;
    }

   
    /// <summary>
    /// Expresses the world displacement since the previous frame in the car's local axes, so x is
    /// lateral drift; lastPos starts at the origin, so the first reading measures from there.
    /// </summary>
    private void SetSideSlip()
    {
        Vector3 deltaPosition = transform.position - lastPos;

        movement = transform.InverseTransformDirection(deltaPosition);

        lastPos = transform.position;

        _sideSlipAmount = movement.x;
    }

    private void FixedUpdate()
    {
        if (nodes == null) return;
        if (!play) return;

        HandleNodeUpdate();
        Vector3 newPos = transform.InverseTransformPoint(pos);
        turnSpeed = originalTurnSpeed;

        // Mathf.Sign returns 1 for zero, so a target dead ahead yields a positive yaw; otherwise
        // the sign picks the side the target lies on.
        int turnSign = (int)Mathf.Sign(newPos.x);

        transform.Rotate(new Vector3(0, turnSign * turnSpeed * Time.fixedDeltaTime, 0));

        // Speed is capped by reading the rigidbody's velocity while motion is applied by moving
        // the transform; the height check allows acceleration only while the car is below y 0.5.
        if (body.velocity.magnitude < maxSpeed && transform.position.y < 0.5)
        {
            transform.position += transform.forward * acceleration * Time.fixedDeltaTime;
        }

        var (hit, leftHit, rightHit) = CheckLeftOrRightHit();

        AdjustTurnSpeedAndRotation(leftHit, rightHit, hit);
    }

    private void HandleNodeUpdate()
    {
        Vector3 node = nodes[currentNode];
        // Only the current waypoint is tested, so a car that misses its radius keeps steering back
        // toward it.
        if (Vector3.Distance(transform.position, node) < checkpointRadius)
        {
            currentNode++;
            if (currentNode >= nodes.Count)
            {
                currentNode = 0;
            }
            node = nodes[currentNode];

            pos = node;
            pos.x += UnityEngine.Random.Range(-randomizationAmount, randomizationAmount);
            pos.z += UnityEngine.Random.Range(-randomizationAmount, randomizationAmount);
        }
    }

    private void AdjustTurnSpeedAndRotation(bool left, bool right, RaycastHit hit)
    {
        if (!left && !right) return;

        // The hit passed in comes from the ray at +30° yaw, so an obstacle there at 15 units gives
        // 25 degrees per second; a closer obstacle gives a sharper turn, and with no hit on that
        // ray the distance is 0 and the rate is 40.
        turnSpeed = 40 - hit.distance;
        if (left && right)
        {
            transform.Rotate(new Vector3(0, -turnSpeed * Time.fixedDeltaTime, 0));
        }
        else
        {
            // With both flags set the car turns toward negative yaw; a single hit turns it away
            // from the ray that hit, toward negative yaw for the +30° ray and toward positive yaw
            // for the −30° ray.
            int directionSign = left ? 1 : -1;
            Debug.DrawLine(transform.position, transform.position + Quaternion.Euler(0, directionSign * 30, 0) * transform.forward * raycastLength, Color.cyan);
            transform.Rotate(new Vector3(0, -turnSpeed * directionSign * Time.fixedDeltaTime, 0));
        }
    }

    private (RaycastHit, bool, bool) CheckLeftOrRightHit()
    {
        var leftHit = false;
        var rightHit = false;

        var hitableTags = new HashSet<string>();
        hitableTags.Add("TrackBorder");
        hitableTags.Add("AiCar");
        hitableTags.Add("Obstacle");

        {
            RaycastHit hit;
            // A forward hit alone gives no side, so each flag gets its own coin flip; both can
            // stay false and give no avoidance this step, and the side rays below can still force
            // either flag to true.
            if (Physics.Raycast(transform.position, transform.forward, out hit, raycastLength) && hitableTags.Contains(hit.collider.gameObject.tag))
            {
                leftHit = UnityEngine.Random.value > 0.5f;
                rightHit = UnityEngine.Random.value > 0.5f;
            }
        }

        RaycastHit leftHit30;
        if (Physics.Raycast(transform.position, Quaternion.Euler(0, 30, 0) * transform.forward, out leftHit30, raycastLength) && hitableTags.Contains(leftHit30.collider.gameObject.tag))
        {
            leftHit = true;
        }


        RaycastHit rightHit30;
        if (Physics.Raycast(transform.position, Quaternion.Euler(0, -30, 0) * transform.forward, out rightHit30, raycastLength) && hitableTags.Contains(rightHit30.collider.gameObject.tag))
        {
            rightHit = true;
        }

        // Returns the +30° ray's hit data with the two flags; AdjustTurnSpeedAndRotation uses its
        // distance as the obstacle distance.
        return (leftHit30, leftHit, rightHit);
    }

}
