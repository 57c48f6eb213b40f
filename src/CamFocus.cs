/*
 * Keeps a Cinemachine virtual camera framing the cars registered through AddCar. Each frame this
 * object moves to the cars' average ground position, and the widest distance between any two cars
 * sets field of view, pitch and the transposer follow offset, so the camera pulls back as the cars
 * spread out. The list is emptied whenever a DestroyEvent arrives on the event bus, and the
 * handler is unsubscribed when this object is destroyed.
 */
using Cinemachine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CamFocus : MonoBehaviour
{
    [SerializeField]
    private CinemachineVirtualCamera cam;

    public GameObject center;

    private List<GameObject> cars = new List<GameObject>();

    private EventHandler<DestroyEvent> onDestroyEvent;

    // Start is called before the first frame update
    void Start()
    {
        onDestroyEvent = (sender, e) =>
        {
            ClearCars();
        };
        Eventbus.Instance.Suscribe(onDestroyEvent);
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(onDestroyEvent);
    }

    // Update is called once per frame
    void Update()
    {
        if (cars.Count > 0)
        {

            var target = cars.Aggregate(new Vector3(0, 0, 0), (current, car) => current + car.transform.position);
            target.x /= cars.Count;
            target.z /= cars.Count;
            target.y = 0;

            transform.position = target;

            float maxDistance = 0;
            // Checks every ordered pair, so the cost grows with the square of the car count; a
            // single car gives 0.
            for (int i = 0; i < cars.Count; i++)
            {
                for (int j = 0; j < cars.Count; j++)
                {
                    var dist = Vector3.Distance(cars[i].transform.position, cars[j].transform.position);
                    if (dist > maxDistance)
                    {
                        maxDistance = dist;
                    }
                }
            }

            // Clamped to 40–250 and divided by 210, and Lerp clamps its factor at 1, so any spread
            // beyond 210 gets the farthest view; at 40 the factor is about 0.19, giving a field of
            // view near 61.9.
            maxDistance = Mathf.Clamp(maxDistance, 40, 250);
            var lerp = maxDistance / 210;

            cam.m_Lens.FieldOfView = Mathf.Lerp(60, 70, lerp);

            var farOffset = new Vector3(0, 97.6f, -150);
            var nearOffset = new Vector3(0, 25, -35);

            var pitch = Mathf.Lerp(44, 50, lerp);

            cam.transform.rotation = Quaternion.Euler(pitch, 0, 0);

            var comp = cam.GetCinemachineComponent(CinemachineCore.Stage.Body);
            if (comp is CinemachineTransposer)
            {
                (comp as CinemachineTransposer).m_FollowOffset = new Vector3(0, Mathf.Lerp(nearOffset.y, farOffset.y, lerp), Mathf.Lerp(nearOffset.z, farOffset.z, lerp));
            }
        }
    }

    public void AddCar(GameObject car)
    {
        cars.Add(car);
    }

    public void ClearCars()
    {
        cars.Clear();
    }
}
