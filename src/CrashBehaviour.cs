using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CrashBehaviour : MonoBehaviour
{
    //Attribute zur Erkennung. Detection Radius ist relevant ob er sieht ob ein Bot in der nähe ist.
    //Predictionfactor sagt nach wie weit er vorhersagt, also nach welchen delta.
    //turnspeed sagt wie schnell er dreht zu der entdeckte person.
    //dafür zuständig wie nah er kommt, im prinzip sowas wie bremsen.
    //das predictionfactor schätzt nach wie weit er in die zukunft schaue soll je höher es ist(also wo er hinfahren soll) desto besser und wacher / timebased.
    [SerializeField] private float detectionRadius;
    [SerializeField] private float maxSpeed;
    [SerializeField] private float acceleration;
    [SerializeField] private float turnSpeed;
    [SerializeField] private float predictionFactor; 
    
    //liste für checken ob in der Nähe ist.
    private List<GameObject> players;
    // damit man rigidbodies sehen kann bzw. Physik ordentlich funktioniert soll eine rb weiterhin dran sein.
    private Rigidbody body;

    /// <summary>
    /// Handlers are kept in fields so the same delegates can be unsubscribed in OnDestroy.
    /// </summary>
    private EventHandler<PlayerSpawnedEvent> spawn;
    private EventHandler<DestroyEvent> destroy;

    //initialisiert die Variabeln und Eventhandler. Suscribed.
    public void Init()
    {
        // Must be called before the first FixedUpdate, or players and body are still null.
        players = new List<GameObject>();
        body = GetComponent<Rigidbody>();
        // Every spawned player is added, so players can hold the same object twice.
        spawn = (sender, e) => { players.Add(e.GetPlayer); };
        // Any destroy event drops every known player, not just the destroyed one.
        destroy = (sender, e) => { players.Clear(); };
        Eventbus.Instance.Suscribe(spawn);
        Eventbus.Instance.Suscribe(destroy);
    }

    //fixedupdate damit es in gleichen abständen geprüft wird.
    //attribut AIcarbehaviour damit er loslegt sonst nicht.
    private void FixedUpdate()
    {
        // Looked up every physics step; a missing AICarBehavior throws here.
        AICarBehavior aiBehavior = GetComponent<AICarBehavior>();
        if (!aiBehavior.Play)
        {
            return;
        }
        
        //der erste menschliche Player, der innerhalb des detectionRadius ist.
        var first = players
            .Where(o => o.GetDistance(gameObject) < detectionRadius)
            .FirstOrDefault();
        //wenn kein ziel receivebordrivebehaviour nicht deaktivieren. sonst wird genick auf radikaler form gebrochen.
        if (first == null)
        {
            // With no player in range, normal driving takes over again.
            aiBehavior.enabled = true;
            return;
        }

        // sonst soll gecheckt werden ob das Ziel im detectionRadius ist

        if (gameObject.GetDistance(first) < detectionRadius)
        {
            aiBehavior.enabled = false;
            Crash(first);
        }
        else
        {
            aiBehavior.enabled = true;
        }
    }

    //im prinzip so, dass es in die Richtung des Ziels fährt im Schnitt.
    //crashes sind halt Crashes.
    void Crash(GameObject target)
    {
        //es soll hinfahren, wo das ziel velocity basierend nach ist.
        Vector3 targetPosition = target.transform.position + target.GetComponent<Rigidbody>().velocity * predictionFactor;

        //ankommende world punkte soll local sein zum object das crasht also y-Achse local
        Vector3 targetLocalPosition = transform.InverseTransformPoint(targetPosition);
        
        //auf die x Achse gucken und prüfen, ob links oder rechts vorne soll sich angepasst werden.
        if (targetLocalPosition.x > 0)
        {
            // Turns at most turnSpeed degrees per second about the Y axis; at x exactly 0 it does
            // not turn.
            transform.Rotate(new Vector3(0, turnSpeed * Time.fixedDeltaTime, 0));
        }

        if (targetLocalPosition.x < 0)
        {
            transform.Rotate(new Vector3(0, -turnSpeed * Time.fixedDeltaTime, 0));
        }
        
        //es soll so schnell wie es gerade geht, kontrolliert halt, nix spazzn
        // y position check damit nicht in den himmle und unterwelt geht.
        if (body.velocity.magnitude < maxSpeed && transform.position.y < 0.5)
        {
            transform.position += transform.forward * acceleration * Time.fixedDeltaTime;
        }
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(spawn);
        Eventbus.Instance.Unsuscribe(destroy);
    }
}
