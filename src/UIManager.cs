/*
 * Handles the in-game pause and end-of-round screens by toggling panels, freezing time through
 * Time.timeScale and muting the mixer parameter "volume". Pausing saves the current volume into
 * mixerLevel, so Continue, Restart and LoadMenu can restore it. Finished mutes without saving, so
 * the level restored afterwards is the one read at Start or at the last pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UIManager : MonoBehaviour
{
    [SerializeField]
    private GameObject escapePanel;
    [SerializeField]
    private GameObject finishedPanel;
    [SerializeField]
    private List<Text> playerScores;
    [SerializeField]
    private AudioMixer mixer;

    private PlayerManager playerManager;
    private ScoreManager scoreManager;
    private FireEvents fEvents;
    private float mixerLevel;
    private bool escapePanelIsActive = false;

    // Start is called before the first frame update
    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
        scoreManager = FindObjectOfType<ScoreManager>();
        fEvents = FindObjectOfType<FireEvents>();

        foreach (var text in playerScores)
        {
            text.gameObject.SetActive(false);
        }

        mixer.GetFloat("volume", out mixerLevel);
    }

    // Update is called once per frame
    void Update()
    {
        // The finished screen keeps the round frozen and muted, so Escape does nothing there.
        if (Input.GetKeyDown(KeyCode.Escape) && !finishedPanel.activeSelf)
        {
            if (!escapePanelIsActive)
            {
                escapePanelIsActive = true;
                escapePanel.SetActive(true);
                Time.timeScale = 0;
                // Re-reading here captures any volume change made since Start, before muting.
                mixer.GetFloat("volume", out mixerLevel);
                mixer.SetFloat("volume", -80);
            }
            else
            {
                escapePanelIsActive = false;
                escapePanel.SetActive(false);
                Time.timeScale = 1;
                mixer.SetFloat("volume", mixerLevel);
            }
        }
    }

    public void Finished()
    {
        List<float> scores = scoreManager.GetScores();

        Time.timeScale = 0;
        // Needs playerScores and the score list to have at least GetPlayerCount entries.
        for (var i = 0; i < playerManager.GetPlayerCount(); i++)
        {
            playerScores[i].gameObject.SetActive(true);
            playerScores[i].text = "Player " + (i + 1) + ": " + scores[i];
        }

        mixer.SetFloat("volume", -80);
        finishedPanel.SetActive(true);
    }

    public void Restart()
    {
        mixer.SetFloat("volume", mixerLevel);
        Time.timeScale = 1;

        foreach (var text in playerScores)
        {
            text.gameObject.SetActive(false);
        }

        finishedPanel.SetActive(false);

        // Volume, time scale and panels are restored first, so whatever reacts to the start event
        // runs unfrozen.
        fEvents.FireStartEvent();
    }

    /// <summary>
    /// Same unpause as the second Escape branch, for use without the key.
    /// </summary>
    public void Continue()
    {
        mixer.SetFloat("volume", mixerLevel);
        escapePanel.SetActive(false);
        escapePanelIsActive = false;
        Time.timeScale = 1;
    }

    public void LoadMenu()
    {
        mixer.SetFloat("volume", mixerLevel);
        Destroy(GameObject.Find("Helper"));
        // Time.timeScale is global and survives scene loads, so it is reset before Menu loads.
        Time.timeScale = 1;
        escapePanel.SetActive(false);
        escapePanelIsActive = false;
        SceneManager.LoadScene("Menu");
    }
}
