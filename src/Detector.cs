/*
 * Casts a ring of rays around the object every physics step and records what they hit. For each
 * tag in Constants.pointRelevantTags it compares whether any hit carried that tag this step with
 * the step before, running begin callbacks when contact starts and end callbacks when it stops.
 * Callbacks are registered per tag through the public Register methods. A DestroyEvent from the
 * Eventbus wipes the hits, flags and registered callbacks, and other components can query this
 * step's hits directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Detector : MonoBehaviour
{
    //daran kann geschraubt werden
    [SerializeField] private float rayLength = 3;
    [SerializeField] private int rays = 12;
    
    /// <summary>
    /// Refilled each FixedUpdate; AllHitsThisFrame hands out this same list, so readers see it
    /// change between steps.
    /// </summary>
    private readonly List<RaycastHit> hitsThisFrame = new List<RaycastHit>();

    public List<RaycastHit> AllHitsThisFrame => hitsThisFrame;
    
    //hit Objects relevant zu können ob aufhören oder nicht. 
    private readonly Dictionary<String, bool> hitTypesLastFrame = new Dictionary<string, bool>();
    
    /// <summary>
    /// Current is filled in DoCallbackHandling and then copied into hitTypesLastFrame, so the next
    /// step can detect transitions.
    /// </summary>
    private readonly Dictionary<String, bool> hitTypesCurrent = new Dictionary<string, bool>();

    private readonly Dictionary<String, List<Action>> beginSpecificDriftCallback = new Dictionary<string, List<Action>>();
    
    private readonly Dictionary<String, List<Action>> endSpecificDriftCallback = new Dictionary<string, List<Action>>();

    private EventHandler<DestroyEvent> onDestroyEvent;
    

    public void Awake()
    {
        ClearAll();
    }

    /// <summary>
    /// Sets every point-relevant tag to not-hit and gives it an empty callback list, so the
    /// dictionary lookups in DoCallbackHandling find every key.
    /// </summary>
    private void Regnerate()
    {
        Constants.pointRelevantTags.ForEach(tag =>
        {
            hitTypesCurrent[tag] = false;
            hitTypesLastFrame[tag] = false;
            beginSpecificDriftCallback[tag] = new List<Action>();
            endSpecificDriftCallback[tag] = new List<Action>();
        });
    }

    public void ClearAll()
    {
        hitsThisFrame.Clear();
        hitTypesCurrent.Clear();
        beginSpecificDriftCallback.Clear();
        endSpecificDriftCallback.Clear();
        // Callbacks registered before this call, including before a DestroyEvent, are dropped and
        // no longer fire.
        Regnerate();
    }


    public void Start()
    {
        onDestroyEvent = (sender, e) => { ClearAll(); };
        Eventbus.Instance.Suscribe(onDestroyEvent);
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(onDestroyEvent);
    }

    
    /// <summary>
    /// Order matters: rays are cast before transitions are evaluated, and current flags are saved
    /// only afterwards; saving first would make current and last equal, so no callback would fire.
    /// </summary>
    private void FixedUpdate()
    {
        DetermineHitsThisFrame();
        DoCallbackHandling();
        SaveCurrentHitPoints();
    }

    private void SaveCurrentHitPoints()
    {
        hitTypesLastFrame.Clear();
        // AddAll uses Dictionary.Add, so the Clear above is needed to avoid duplicate-key
        // exceptions.
        hitTypesLastFrame.AddAll(hitTypesCurrent);
    }

    private void DoCallbackHandling()
    {
        Constants.pointRelevantTags.ForEach(tag =>
        {
            hitTypesCurrent[tag] = AnyHitWithObjectWithTags(tag);
        });

        Constants.pointRelevantTags.ForEach(tag =>
        {
            // Begin fires on the first step a tag is hit after a step without it, and end fires on
            // the reverse; continuous contact fires nothing.
            if (hitTypesCurrent[tag] && !hitTypesLastFrame[tag])
            {
                beginSpecificDriftCallback[tag]?.ForEach(a => a.Invoke());
            }
            
            if (!hitTypesCurrent[tag] && hitTypesLastFrame[tag] )
            {
                endSpecificDriftCallback[tag]?.ForEach(a => a.Invoke());
            }
        });
    }

    private void DetermineHitsThisFrame()
    {
        hitsThisFrame.Clear();
        float angleIncrement = (360f / rays);
 
        // Stopping below 360 casts the forward ray once. With 12 rays the step is 30 degrees.
        for (float angle = 0; angle < 360; angle += angleIncrement)
        {
            Vector3 forwardDirection = transform.forward.normalized;
            // Rotates forward about the world Y axis, so the rays sweep a circle around the
            // object; a tilted object turns the circle into a cone.
            Vector3 normalizedDirection = Quaternion.Euler(0, angle, 0) * forwardDirection.normalized;
     
            Debug.DrawLine(transform.position, transform.position + normalizedDirection * rayLength, Color.black);
            // Only the nearest hit within rayLength is kept per ray, so one object reached by
            // several rays appears several times.
            if (Physics.Raycast(transform.position, normalizedDirection, out var hit, rayLength))
            {
                hitsThisFrame.Add(hit);
                Debug.DrawLine(transform.position, transform.position + normalizedDirection * rayLength, Color.red);
            }
        }
    }



    public void RegisterBeginSpecificCallback(string tag, Action a)
    {
        if (Constants.pointRelevantTags.Contains(tag))
        {
            InternalRegisterCallback(tag, a, beginSpecificDriftCallback);
        }
        else
        {
            throw new Exception("tag not point relevant");
        }
    }
    
    public void RegisterEndSpecificCallback(string tag, Action a)
    {
        if (Constants.pointRelevantTags.Contains(tag))
        {
            InternalRegisterCallback(tag, a, endSpecificDriftCallback);
        }
        else
        {
            throw new Exception("tag not point relevant");
        }
    }
    
    //hier soll an die Aktionen drankommen
    private void InternalRegisterCallback(string tag, Action a, Dictionary<string, List<Action>> callbackMap)
    {
        // TryGetValue leaves callbacks null for an absent tag; a new list is then created and
        // stored.
        callbackMap.TryGetValue(tag, out var callbacks);
        
        if (callbacks == null)
        {
            callbacks = new List<Action>();
        }
        
        callbacks.Add(a);
        callbackMap[tag] = callbacks;
    }

    // check ob final irgendeiner der tags beinhaltet(Relevant für Drift)
    public bool AnyHitWithObjectWithTags(params string[] tags)
    {
        // Matches each hit's GameObject tag against the given tags; with no tags passed the result
        // is false.
        return hitsThisFrame.Any(hit => tags.Contains(hit.transform.gameObject.tag));
    }

    public List<RaycastHit> getAllHitsWithTags(params string[] tags)
    {
        // Returns a new list; an object hit by several rays appears once per ray.
        return hitsThisFrame.Where(hit => tags.Contains(hit.transform.gameObject.tag)).ToList();
    }

}
