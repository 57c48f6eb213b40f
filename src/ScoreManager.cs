/*
 * Keeps each player's total score in a list indexed by player number, parallel to a list of player
 * objects, and writes the totals to the UI every frame. Event-bus handlers fill and reset both
 * lists. A start request clears everything, spawn and start-driving events rebuild the players,
 * and stash and pick-up events add to the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    [SerializeField]
    private List<Text> scoreTexts;
    [SerializeField]
    private List<GameObject> playerControls;

    private List<GameObject> players;
    private List<float> scores;

    bool first = true;

    private bool challengeMode;

    // Start is called before the first frame update
    void Start()
    {
        int playerCount = FindObjectOfType<PlayerManager>().GetPlayerCount();
        players = new List<GameObject>();
        scores = new List<float>();

        Eventbus.Instance.Suscribe<PlayerSpawnedEvent>((sender, e) =>
        {
            if (challengeMode)
            {
                // In challenge mode, spawns beyond the player count read at Start are ignored.
                if (players.Count < playerCount)
                {
                    players.Add(e.GetPlayer);
                    scores.Add(0);
                }
            }
            else
            {
                players.Add(e.GetPlayer);
                scores.Add(0);
            }
        });

        Eventbus.Instance.Suscribe<StartDrivingEvent>((sender, @event) =>
        {
            players.Clear();
            players.AddRange(@event.Players.Select(behavior => behavior.gameObject));
            // Scores are zeroed only on the first start-driving event after a start request, so
            // later ones keep the accumulated totals while the players are rebuilt.
            if (first)
            {
                scores.Clear();
                for (int i = 0; i < @event.Players.Count; i++)
                {
                    scores.Add(0);
                }
                first = false;
            }
        });

        Eventbus.Instance.Suscribe<PointsStashEvent>((sender, e) =>
        {
            AddToTotalScore(e.GetGameObject.GetComponent<CarBehavior>().GetPlayerNumber());
        });

        Eventbus.Instance.Suscribe<PickUpCollectedEvent>((sender, e) =>
        {
            AddToTotalScore(e.GetPlayer.GetComponent<CarBehavior>().GetPlayerNumber(), 10000);
        });
        
        Eventbus.Instance.Suscribe<StartRequestedEvent>((sender, e) =>
        {
            challengeMode = e.IsChallengeMode;
            players.Clear();
            scores.Clear();
            first = true;
            for (int i = 0; i < e.PlayerCount; i++)
            {
                // Needs playerControls to hold at least PlayerCount entries.
                playerControls[i].SetActive(true);
            }
        });

        Eventbus.Instance.Suscribe<DestroyEvent>((sender, e) =>
        {
            players.Clear();
        });
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < players.Count; i++)
        {
            // Assumes scoreTexts and scores are at least as long as players.
            scoreTexts[i].text = scores[i].ToString();
        }
    }

    public List<float> GetScores() { return scores; }

    public void AddToTotalScore(int playerNumber)
    {
        // Adds the car's drift score as it stands when this runs. playerNumber must be a valid
        // index into both lists.
        scores[playerNumber] += players[playerNumber].GetComponent<Score>().currentScore;
    }

    public void AddToTotalScore(int playerNumber, int score)
    {
        scores[playerNumber] += score;
    }
}
