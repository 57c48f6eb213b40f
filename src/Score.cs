/*
 * Tracks one car's running drift score and multiplier, and shows them in a coloured label that
 * follows the car on screen. The car's drift callbacks start the timer and reset everything when a
 * drift ends. Detector contacts with tagged objects raise the multiplier. An event-bus stash
 * message for this object zeroes the score. Update adds points every drifting frame, and every
 * change by an amount goes through IncrementMultiplier, which announces it on the bus.
 */
using System;
using System.Collections.Generic;
using TrackGenerator;
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour
{
    public float currentScore;
    public int multiplier;

    public GameObject textObj;
    private GameObject textInstance;
    private Canvas canvas;
    private CarBehavior car;
    private Detector detector;
    [SerializeField]
    private int gainMultiplierEveryMilliSec = 2000;
    [SerializeField]
    private int multiplierToGain = 1;
    private bool startCounting;
    private float driftingTime = 0f;

    /// <summary>
    /// Multiplier bonus per contact tag. Any tag in Constants.pointRelevantTags that is missing
    /// here throws KeyNotFoundException when its callback fires.
    /// </summary>
    private readonly Dictionary<string, int> multiplierMap = new Dictionary<string, int>()
    {
        { Constants.Tags.border, 1 },
        { Constants.Tags.aiCar, 3 },
        { Constants.Tags.playerCar, 6 }
    };

    private readonly Dictionary<int, string> playerColourMap = new Dictionary<int, string>()
    {
        { 0, "#FFE377"},
        { 1, "#A6FF7C"},
        { 2, "#FF75F7"},
        { 3, "#FF9483"}
    };

    private EventHandler<PickUpCollectedEvent> onPickUpCollected;
    private EventHandler<PointsStashEvent> onPointsStashed;

    // Start is called before the first frame update
    void Start()
    {
        car = gameObject.GetComponent<CarBehavior>();

        detector = gameObject.GetComponent<Detector>();

        canvas = GameObject.FindGameObjectWithTag("CarPointCanvas").GetComponent<Canvas>();
        textInstance = Instantiate(textObj, canvas.transform);

        car.AddOnBeginDriftCallback(() =>
        {
            startCounting = true;
        });
        car.AddOnEndDriftCallback(() =>
        {
            multiplier = 1;
            currentScore = 0;

            startCounting = false;
            driftingTime = 0;
        });
        Constants.pointRelevantTags.ForEach(tag =>
        {
            detector.RegisterBeginSpecificCallback(tag, () => {
                // IsInDrift always returns 1, so the bonus is the map value: touching a player car
                // adds 6.
                IncrementMultiplier(IsInDrift() * multiplierMap[tag]);
            });
            detector.RegisterEndSpecificCallback(tag, () => { });
        });

        onPickUpCollected = (sender, @event) =>
        {
            var car = sender as CarBehavior;
            if (car != null && car.gameObject == gameObject)
            {
                IncrementMultiplier(0);
            }
        };
        Eventbus.Instance.Suscribe(onPickUpCollected);

        onPointsStashed = (sender, @event) =>
        {
            if (@event.GetGameObject != gameObject)
            {
                return;
            }

            currentScore = 0;
            multiplier = 1;
        };
        Eventbus.Instance.Suscribe(onPointsStashed);
    }

    private void OnDestroy()
    {
        Eventbus.Instance.Unsuscribe(onPickUpCollected);
        Eventbus.Instance.Unsuscribe(onPointsStashed);
        Destroy(textInstance);
    }

    private int IsInDrift() => 1;

    // Update is called once per frame
    void Update()
    {
        if (car.IsDrifting())
        {
            HandleMultiplierOverTimeGain();

            // The per-frame points are truncated to an int before the multiplier is applied, so a
            // 0.1 s frame at multiplier 3 adds 50 * 3 = 150.
            currentScore += ((int)(5f * Time.deltaTime * 100)) * multiplier;
        }

        var carTextCanvas = textInstance.GetComponent<Text>();
        carTextCanvas.text = currentScore + "\n" + multiplier;
        // Player numbers outside 0 to 3 throw KeyNotFoundException here.
        ColorUtility.TryParseHtmlString(playerColourMap[car.GetPlayerNumber()], out Color textColourFromSetting);
        carTextCanvas.color = textColourFromSetting;

        textInstance.transform.position = Camera.main.WorldToScreenPoint(transform.position);
        textInstance.transform.position += new Vector3(0, 30, 0);
    }

    private void HandleMultiplierOverTimeGain()
    {
        if (!startCounting)
        {
            return;
        }

        driftingTime += Time.deltaTime * 1000;
        if (driftingTime > gainMultiplierEveryMilliSec)
        {
            IncrementMultiplier(multiplierToGain);
            // Subtracting instead of zeroing keeps the overshoot: 1990 ms plus a 20 ms frame
            // crosses 2000, adds one step and leaves 10 ms.
            driftingTime -= gainMultiplierEveryMilliSec;
        }
    }

    private void IncrementMultiplier(int amount = 1)
    {
        if (amount == 0)
        {
            return;
        }

        multiplier += amount;
        // Floors at 1, so subtracting 3 from 2 gives 1, yet the event still carries the requested
        // amount. A zero amount returns above without publishing.
        multiplier = Math.Max(1, multiplier);

        Eventbus.Instance.Publish(this, new MultiplierIncreasedEvent(amount));
    }
}
